/*
 * Event asset that asks BattleManager.Setup to spawn the units of a battle.
 */
using UnityEngine;

[Name("Cinematic/Spawn Battle Units")]
	public class SpawnBattleUnits : GameEvent
	{
		public Battle battle;

		public override void Execute()
		{
			BattleManager.Setup.SpawnBattleUnits(battle);
		}
	}
