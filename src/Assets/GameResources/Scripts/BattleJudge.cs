/*
 * Decides when a battle is over. It tracks the active battle and its win condition from
 * ActiveBattleChanged messages. DeclareWinner checks the shared player and enemy unit lists
 * against that condition, and EndBattle broadcasts victory or defeat. A true return means the
 * battle ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleJudge : MonoBehaviour
{
	public WinCondition winCondition;
	private Battle activeBattle;

	private void Start()
	{
		AbstractMessenger<BattleMessages>.AddHandler<Battle>(BattleMessages.ActiveBattleChanged, OnActiveBattleChanged);
	}

	private void OnDestroy()
	{
		AbstractMessenger<BattleMessages>.RemoveHandler<Battle>(BattleMessages.ActiveBattleChanged, OnActiveBattleChanged);
	}

	public void OnActiveBattleChanged(Battle battle)
	{
		activeBattle = battle;
		winCondition = battle.winCondition;
	}
	
	public bool DeclareWinner()
	{
		List<Unit> playerUnits = SharedBattleData.PlayerUnits;
		List<Unit> enemyUnits = SharedBattleData.EnemyUnits;
		
		// Checked before the win condition, so losing every player unit counts as defeat even if
		// enemies are also gone.
		if(playerUnits.Count == 0)
		{
			EndBattle(false);
			return true;
		}

		switch (winCondition)
		{
			case WinCondition.KillAllEnemies:
				if (enemyUnits.Count == 0)
				{
					EndBattle(true);
					return true;
				}
				else
				{
					return false;
				}

			case WinCondition.KillUnit:
				// The target counts as killed once no enemy with its hash remains in the list,
				// alive or not.
				if (enemyUnits.Find(u => u.hash == activeBattle.targetUnit.hash) == null)
				{
					EndBattle(true);
					return true;
				}
				else
				{
					return false;
				}
			
			// The battle never ends here, only through the player-wipe check above.
			case WinCondition.None:
				return false;

			case WinCondition.KillAllEnemiesOfType:
				// Dead units left in the list don't count. With two listed targets, one dead and
				// one alive, this is false until the second dies.
				if (enemyUnits.Find(u => u.hash == activeBattle.targetUnit.hash && u.IsAlive) == null)
				{
					EndBattle(true);
					return true;
				}
				else
				{
					return false;
				}
			
			case WinCondition.UnitMustSurvive:
				// Defeat is checked first, so losing the protected unit outweighs clearing the
				// enemies on the same check.
				if (!activeBattle.targetUnit || playerUnits.Find(u => u.hash == activeBattle.targetUnit.hash) == null)
				{
					EndBattle(false);
					return true;
				}

				if (enemyUnits.Count == 0)
				{
					EndBattle(true);
					return true;
				}

				return false;
			default:
				return false;
		}
	}

	public void EndBattle(bool playerVictory)
	{
		if (playerVictory)
		{
			AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerVictory);
		}
		else
		{
			AbstractMessenger<BattleMessages>.Broadcast(BattleMessages.PlayerDefeat);
		}
	}
}
