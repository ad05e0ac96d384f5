/*
 * Each AI action pairs a score in value with an Execute coroutine that plays one decision out for
 * the controlled unit. A move action walks, spends a point, faces a tile and may guard. A skill
 * action walks, then faces the target and runs the skill. A team skill makes several casters
 * strike one unit together, with damage built from their combined DeltaMight, and a wait action
 * only faces a tile and may take a greater guard. Each action that moves stops at once when the
 * unit ends off its destination, and the move, skill and team actions finish by zeroing
 * ActionPoints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIActionBase {
    /// <summary>
    /// Every constructor shown overwrites this -10 initializer with the score it is given.
    /// </summary>
    public float value = -10;

    public AIActionBase(float value)    
    {
        this.value = value;
    }

    /// <summary>
    /// The base coroutine finishes immediately, so a plain AIActionBase does nothing when executed.
    /// </summary>
    public virtual IEnumerator Execute(Unit controlledUnit) {
        yield break;
    }

}

[System.Serializable]
public class AIMoveAction : AIActionBase {

    public Tile moveTile;
    public Tile lookTile;

    public AIMoveAction(float value, Tile moveTile, Tile lookTile) : base(value) {
        this.moveTile = moveTile;
        this.lookTile = lookTile;
    }

    public override IEnumerator Execute(Unit controlledUnit) {
        // The half-second pause comes before the arrow and particles are hidden, so they stay
        // visible briefly.
        yield return YieldReturns.halfSecond;

        BattleScreen.Instance.unitArrow.HideArrow();
        GridHighlighter.Instance.HideActiveUnitParticles();

        // En caso de no poder moverse, okey, pero se pierde acción.
        if (controlledUnit.CanPerformMovement && moveTile) {
            // When the unit cannot move or moveTile is unset, this is skipped and the action still
            // costs a point below.
            yield return controlledUnit.Motor.MoveToTile(moveTile);
            // En caso de no alcanzar en el mismo turno, esto no hace nada. Moverse y no atacar debe
            // causar que no se ejecuten las acciones siguientes.
            if (controlledUnit.CurrentTile != moveTile) {
                // Leaving here keeps the current ActionPoints and skips both facing and guarding.
                yield break;
            }
        }
        controlledUnit.ActionPoints--;

        if (lookTile) {
            controlledUnit.LookAtTile(lookTile);
        }

        // Guarding needs a point left after the move: with 2 points the move leaves 1, so Guard is
        // applied; with 1 point the move leaves 0 and no guard happens.
        if (controlledUnit.ActionPoints >= 1 && controlledUnit.Brain.canGuard) {
            controlledUnit.ActionPoints = 0;
            DamageManager.AddEffect(controlledUnit, StatusEffectType.Guard);
        }
        // Zeroing here ends the unit's turn whether or not it guarded.
        controlledUnit.ActionPoints = 0;
    }
}

[System.Serializable]
public class AISkillAction : AIActionBase {

    public Tile moveTile;
    public Tile targetTile;
    public List<Tile> affectedTiles;
    public Skill skill;

    public AISkillAction(float value, Tile targetTile, Tile moveTile, Skill skill,  List<Tile> affectedTiles) : base(value) {
        this.skill = skill;
        this.targetTile = targetTile;
        this.moveTile = moveTile;
        this.affectedTiles = affectedTiles;
    }

    public override IEnumerator Execute(Unit controlledUnit) {
        // Exception when attacker can't move
        if (moveTile != null && moveTile != controlledUnit.CurrentTile) {
            // Walking only happens when moveTile is set and differs from the current tile, so
            // standing still costs no point.
            BattleScreen.Instance.unitArrow.HideArrow();
            GridHighlighter.Instance.HideActiveUnitParticles();
            yield return controlledUnit.Motor.MoveToTile(moveTile);
            controlledUnit.ActionPoints--;
            // Al fallar el movimiento no se realizan ataques.
            if (controlledUnit.CurrentTile != moveTile) {
                yield break;
            }
        }
        // Fallo al caer en una trampa al moverse.
        if (!controlledUnit.IsAlive) {
            yield return YieldReturns.halfSecond;
            yield break;
        }
        controlledUnit.LookAtTile(targetTile);
        GridHighlighter.Instance.HighlightTile(targetTile, TileHighlightMode.Attack);
        GridHighlighter.Instance.HideMouseOverParticles();
        BattleScreen.Instance.tooltip.Hide();

        yield return YieldReturns.quarterSecond;

        // The skill coroutine runs to completion before the closing pause and the turn ends.
        yield return controlledUnit.Actions.UseSkill(skill, targetTile, affectedTiles);

        yield return YieldReturns.quarterSecond;

        controlledUnit.ActionPoints = 0;
    }
}

public class AITeamSkill : AIActionBase {
    readonly Tile moveTile;
    readonly Unit targetUnit;
    readonly List<Unit> units;

    public AITeamSkill(float value, Tile moveTile, Unit targetUnit, List<Unit> casters) : base(value) {
        this.moveTile = moveTile;
        this.targetUnit = targetUnit;
        units = casters;
    }

    public int GetDeltaValue(List<Unit> units)
    {
        // The first caster counts in full and each further caster adds half its DeltaMight, but
        // never less than 1. For 3, 4 and 1 this gives 3 + 2 + 1 = 6. The list must hold at least
        // one unit, and the parameter hides the units field.
        float deltaVal = units[0].DeltaMight;
        for (int i = 1; i < units.Count; i++)
        {
            var nextVal = units[i].DeltaMight / 2f;
            deltaVal += Mathf.Max(1, nextVal);
        }

        // Round halves up
        if (deltaVal % 1 == 0.5f)
        {
            // Mathf.RoundToInt rounds an exact .5 to the even integer, so 4.5 would give 4;
            // nudging it to 4.51 makes it round up to 5.
            deltaVal += 0.01f;
        }

        return Mathf.RoundToInt(deltaVal);
    }

    public override IEnumerator Execute(Unit controlledUnit) {
        if (moveTile != null && moveTile != controlledUnit.CurrentTile) {
            BattleScreen.Instance.unitArrow.HideArrow();
            GridHighlighter.Instance.HideActiveUnitParticles();
            yield return controlledUnit.Motor.MoveToTile(moveTile);
            controlledUnit.ActionPoints--;
            // Al fallar el movimiento no se realizan ataques.
            if (controlledUnit.CurrentTile != moveTile) {
                yield break;
            }
        }
        // Fallo al caer en una trampa al moverse. Termina el turno del rival.
        if (!controlledUnit.IsAlive) {
            yield return YieldReturns.oneSecond;
            yield break;
        }

        controlledUnit.LookAtUnit(targetUnit);
        yield return YieldReturns.halfSecond;

        // Each caster's animation callback decrements this, and the wait loop below resumes once
        // every callback has fired.
        int waitingCount = units.Count;

        // Original facings are saved so every caster can turn back after the attack.
        List<LookDirection> directions = new List<LookDirection>(units.Count);

        //////// ANIMATIONS AND EFFECTS
        units.ForEach((u) =>
        {
            u.SpriteRenderer.color = Color.white;
            // Rage doubles the focus gained for that caster.
            u.Focus += DCVariables.FocusGainOnAttack * (u.HasStatusEffect(StatusEffectType.Rage) ? 2 : 1);
        });
        for (int i = 0; i < units.Count; i++) {
            directions.Add(units[i].LookDirection);
            units[i].LookAtUnit(targetUnit);
            units[i].Actions.PlayAnimWithSync(DCHashes.Attack, () => {
                waitingCount--;
                MonoBehaviour.Instantiate(ResourcesLibrary.Instance.attackParticle, targetUnit.UnitCenter, DCVariables.RightRotation);
            });
        }

        while (waitingCount > 0) {
            yield return null;
        }

        //////// DEALING DAMAGE
        if (targetUnit) {
            // A destroyed target compares as null in Unity, so damage and the objective check are
            // skipped.
            DamageManager.TeamDamageUnit(units, targetUnit, GetDeltaValue(units));
            if (targetUnit.team == Team.Player && Objectives.TryGetObjective(ObjectiveType.DontTakeDamageByAnEnemyPackAttack, out var objectDamage))
            {
                // Any pack attack that hits a player unit reports this objective with false.
                Objectives.TryToCompleteObjective(objectDamage, false);
            }
        }

        for (int i = 0; i < units.Count; i++) {
            units[i].LookInDirection(directions[i]);
        }
        // Only the controlled unit's points are zeroed, so other casters stay white unless they
        // already had 0.
        controlledUnit.ActionPoints = 0;

        units.ForEach((u) =>
        {
            u.SpriteRenderer.color = u.ActionPoints == 0 ? Color.gray : Color.white;
        });

        yield return YieldReturns.halfSecond;
    }
}

[System.Serializable]
public class AIWaitAction : AIActionBase {
    bool guard;
    Tile lookTile;

    public AIWaitAction(float value, bool guard, Tile lookTile) : base(value) {
        this.guard = guard;
        this.lookTile = lookTile;
    }

    public override IEnumerator Execute(Unit controlledUnit) {
        Debug.Log("Wait Action. Guarding: " + guard);
        if (lookTile) {
            controlledUnit.LookAtTile(lookTile);
            yield return YieldReturns.halfSecond;
        }

        // Waiting never changes ActionPoints; with guard it applies GreaterGuard and waits for the
        // animation on layer 0 to finish.
        if (guard) {
            DamageManager.AddEffect(controlledUnit, StatusEffectType.GreaterGuard);
            controlledUnit.SetGuarding(true);
            yield return controlledUnit.Anim.WaitForCurrentAnimToFinish(0);
        }
    }
}
