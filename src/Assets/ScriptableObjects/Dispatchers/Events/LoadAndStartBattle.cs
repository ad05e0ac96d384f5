/*
 * Event asset that passes its Battle to BattleManager.Setup to load and start it.
 */
using UnityEngine;

[Name("Battle/Load and Start Battle")]
	public class LoadAndStartBattle : GameEvent 
	{
		public Battle battle;

		public override void Execute()
		{
			BattleManager.Setup.LoadAndStartBattle(battle);
		}
	}
