/*
 * Event asset that stores a Battle as BattleManager's active battle.
 */
using UnityEngine;

[Name("Battle/Set Battle Data")]
	public class SetBattleData : GameEvent 
	{
		public Battle battle;

		public override void Execute()
		{
			BattleManager.Instance.ActiveBattle = battle;
		}
	}
