/*
 * Hazard that periodically turns one of the battle's ElvenGravestone neutral units into a specter.
 * On the BattleStarted message it collects the gravestones and subscribes to their death events.
 * OnBeforePlayerTurn counts down and, at 1, picks the next stone round-robin and makes it glow.
 * OnExecuteAfterPlayerTurn, at that value, resets the counter, blows up the stone if it still
 * lives, and fades a new specter in on its tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecterSpawn : EnvironmentAction
{
    /// <summary>
    /// Index of the last stone chosen. It starts at -1 so the first increment selects index 0.
    /// </summary>
    private int nextStoneIndex = -1;

    [SerializeField] private int nextSpawn = 4;
    [SerializeField] private int turnsBetweenSpawns = 4;
    [SerializeField] private Unit specterPrefab;

    private List<ElvenGravestone> gravestones = new List<ElvenGravestone>();
    private ElvenGravestone nextGravestone;

    private void Awake()
    {
        nextSpawn = turnsBetweenSpawns;
        AbstractMessenger<BattleMessages>.AddHandler(BattleMessages.BattleStarted, AcquireGravestones);
    }

    private void OnDestroy()
    {
        AbstractMessenger<BattleMessages>.RemoveHandler(BattleMessages.BattleStarted, AcquireGravestones);
    }

    private void AcquireGravestones()
    {
        nextStoneIndex = -1;
        gravestones.Clear();

        List<Unit> neutralUnits = battleManager.neutralUnits;

        for (int i = 0; i < neutralUnits.Count; i++)
        {
            if (neutralUnits[i] is ElvenGravestone stone)
            {
                gravestones.Add(stone);
                stone.OnUnitDeath += OnUnitDeath;
            }
        }
    }

    private void OnUnitDeath(Unit unit)
    {
        if (unit is ElvenGravestone stone)
        {
            // Keeps the round-robin order when the list shrinks. With stones [A,B,C] and index 1
            // (B used last), if A dies the index becomes 0 and the list is [B,C]. The next pick,
            // index 1, is then still C.
            if (nextStoneIndex >= gravestones.IndexOf(stone))
            {
                nextStoneIndex--;
            }

            gravestones.Remove(stone);
        }
    }

    public override IEnumerator OnBeforePlayerTurn()
    {
        nextSpawn--;

        if (nextSpawn == 1)
        {
            // With no gravestones the warning is skipped and nextGravestone cleared. The execute
            // step then resets the counter without spawning.
            if (gravestones.Count == 0)
            {
                nextGravestone = null;
                yield break;
            }

            nextStoneIndex++;

            if (nextStoneIndex >= gravestones.Count)
            {
                nextStoneIndex = 0;
            }

            nextGravestone = gravestones[nextStoneIndex];

            if (nextGravestone == null)
            {
                yield break;
            }

            CameraController.Instance.WorldLookAt(nextGravestone.UnitCenter);

            yield return YieldReturns.oneSecond;

            nextGravestone.Glow();

            yield return YieldReturns.oneSecond;
        }
    }

    public override IEnumerator OnExecuteAfterPlayerTurn()
    {
        if (nextSpawn > 1)
        {
            yield break;
        }

        nextSpawn = turnsBetweenSpawns;

        // Also skips the spawn if the marked stone was destroyed or killed during the player's
        // turn.
        if (nextGravestone && nextGravestone.IsAlive)
        {
            CameraController.Instance.WorldLookAt(nextGravestone.UnitCenter);

            yield return YieldReturns.oneSecond;

            // Read before BlowUp so the specter is placed on the stone's tile.
            Tile gravestoneTile = nextGravestone.CurrentTile;

            nextGravestone.BlowUp();
          
            if(Objectives.TryGetObjective(ObjectiveType.PreventSpectresFromSpawning, out Objective objective))
            {
                Objectives.TryToCompleteObjective(objective, false);
            }

            Unit specterInstance = UnitFactory.CreateUnit(specterPrefab);
            // Kept inactive through the one-second pause. It is then registered, placed and shown
            // at alpha 0 before fading to white.
            specterInstance.gameObject.SetActive(false);

            yield return YieldReturns.oneSecond;

            battleManager.AddUnit(specterInstance);
            specterInstance.SetOnTile(gravestoneTile);
            specterInstance.gameObject.SetActive(true);

            specterInstance.SetAlpha(0);
            specterInstance.LookAtUnit(battleManager.playerUnits[0]);

            yield return specterInstance.FadeToColor(Color.white, 0.5f);
        }
    }
}
