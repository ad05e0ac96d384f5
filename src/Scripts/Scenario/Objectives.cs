/*
 * Static store of the current battle's objectives. Loading resets their result flags and copies
 * the battle's list. Lookups filter by type, and completion is recorded once with a broadcast.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Objectives
{
    public static List<Objective> objectives = new List<Objective>();

    public static void LoadObjectivesFromBattle(Battle battle)
    {
        // The copied list holds the same Objective objects as the battle asset, so flags left over
        // from an earlier attempt must be cleared first.
        battle.objectives.ForEach(o => o.successful = o.failed = false);
        objectives = new List<Objective>(battle.objectives);
    }

    public static bool TryGetObjective(ObjectiveType type, out Objective objective)
    {
        objective = objectives.Find(o => o.type == type);
        return objective != null;
    }

    public static bool TryGetObjectives(ObjectiveType type, out List<Objective> objectivesList)
    {
        objectivesList = objectives.FindAll(o => o.type == type);
        return objectivesList.Count > 0;
    }

    public static void TryToCompleteObjective(Objective objective, bool successful)
    {
        // Once an objective succeeds or fails, later calls are ignored, so the first outcome
        // stands and ObjectiveCompleted is broadcast only once.
        if (objective.Completed) return;
        objective.failed = !successful;
        objective.successful = successful;
        BattleMessenger.Broadcast(BattleMessages.ObjectiveCompleted, objective);
    }
}
