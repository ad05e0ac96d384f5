/*
 * Base for battle hazards that register themselves with the BattleManager singleton on Start, if
 * one exists, and expose localized name and description strings from inspector keys. Subclasses
 * implement two coroutine hooks and call CheckForObjectiveCompletion on any unit they hit. That
 * method matches hazard-related objectives against this instance's hash.
 */
using System.Collections;
using UnityEngine;

public abstract class EnvironmentAction : MonoBehaviour
{
    [SerializeField]
    [LocalizationKey]
    public string nameKey;
    [SerializeField]
    [LocalizationKey]
    public string descriptionKey;

    public string LocalizedName => nameKey.Localized();
    public virtual string LocalizedDescription => descriptionKey.Localized();
    protected BattleManager battleManager;

    /// <summary>
    /// Identifies this hazard to objectives. It is compared with Objective.environmentActionHash
    /// for the two target-hazard objectives.
    /// </summary>
    public int hash;

    protected virtual void Start()
    {
        battleManager = BattleManager.Instance;

        // Unity's bool conversion skips registration when there is no live BattleManager instance.
        if (battleManager)
        {
            battleManager.AddEnvironmentElement(this);
        }
    }

    protected void CheckForObjectiveCompletion(Unit unit)
    {
        if (unit == null)
        {
            return;
        }

        if (unit.team == Team.Player)
        {
            if (Objectives.TryGetObjective(ObjectiveType.DontTakeDamageFromTheTargetHazard, out Objective objective))
            {
                if (objective.environmentActionHash == this.hash)
                {
                    Objectives.TryToCompleteObjective(objective, false);
                }
            }
        }
        else if (unit.team == Team.Enemy)
        {
            if (Objectives.TryGetObjective(ObjectiveType.DamageAnEnemyWithTheTargetHazard, out Objective objective))
            {
                if (objective.environmentActionHash == this.hash)
                {
                    Objectives.TryToCompleteObjective(objective, true);
                }
            }

            if (!unit.IsAlive)
            {
                // Unlike the two checks above, this one ignores the hash, so any hazard that
                // leaves an enemy dead counts.
                if (Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithAHazard, out objective))
                {
                    Objectives.TryToCompleteObjective(objective, true);
                }
            }
        }
    }

    public abstract IEnumerator OnBeforePlayerTurn();
    public abstract IEnumerator OnExecuteAfterPlayerTurn();
}
