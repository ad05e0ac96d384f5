/*
 * Resolves combat outcomes on the tactics grid: it previews and executes skills, applies damage,
 * heals, status effects and forced movement, and reports achievements and objectives along the
 * way. ExecuteSkill runs ExecuteSkillOnUnit on each unit in the area, which rolls backstab, crit
 * and glance first and then calls the value, effect and movement steps in that fixed order. Those
 * steps share one SkillResult, so movement collision damage reads the value the damage step
 * stored. The static lists below decide which effects are cleansable or resistable and when each
 * effect's duration ticks down. Status bonuses are added to a unit's Buff stats on apply and
 * subtracted on removal, so the two paths must stay mirrored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class DamageManager
{
    /// <summary>
    /// Extra movement granted by MoveUp; public so other code can read the same amount that
    /// ApplyEffectChanges adds and RemoveEffectChanges subtracts.
    /// </summary>
    public static int moveUpMoveIncrease = 2;
    /// <summary>
    /// Percent added to the instigator's DeltaCritChance before the crit roll in CriticalSkill.
    /// </summary>
    static int baseCritChance = 5;
    /// <summary>
    /// Base percent of a glance, added to the receiver's DeltaDodgeChance in both the preview and
    /// the real roll.
    /// </summary>
    static int baseMissChance = 10;
    /// <summary>
    /// Dodge added by Guard and GreaterGuard; with the base 10 it lifts total dodge to at least
    /// 110, so GlancedSkill's roll of 0 to 99 always glances.
    /// </summary>
    static int guardGlanceChance = 100;
    /// <summary>
    /// Dodge added by both Focus and GreaterFocus.
    /// </summary>
    static int minorFocusMissChance = 10;
    /// <summary>
    /// Extra crit chance that only GreaterFocus adds.
    /// </summary>
    static int majorFocusCritChance = 10;
    static int criticalUpChance = 30;
    static int evasionUpChance = 30;
    /// <summary>
    /// Flat damage dealt each turn start while Bleed is on a unit; it ignores MaxHealth, unlike
    /// Burn and Poison.
    /// </summary>
    public static int bleedDamage =3;
    /// <summary>
    /// Fraction of the unit's base stat that Might, Finesse and Armor buffs and debuffs move,
    /// rounded and never below 1.
    /// </summary>
    static float attributeBuffModifier = 0.3f; // 30%
    /// <summary>
    /// Multiplies damage, so a Weakness-afflicted instigator deals half.
    /// </summary>
    static float weaknessMultiplier = 0.5f; // -50%
    /// <summary>
    /// Multiplies the running value, so a glance halves it.
    /// </summary>
    static float glanceMultiplier = 0.5f; // -50%
    /// <summary>
    /// Added as a fraction of the base value, so a crit deals 150 percent.
    /// </summary>
    static float critMultiplier = 0.5f; // +50%
    /// <summary>
    /// Added as a fraction of the base value, so a backstab deals 130 percent.
    /// </summary>
    public static float backstabMultiplier = 0.3f; // +30%

    /// <summary>
    /// A receiver carrying any of these effects is critically hit by damage skills and team attacks
    /// without a roll.
    /// </summary>
    static readonly List<StatusEffectType> critInducingEffects = new List<StatusEffectType> {
      StatusEffectType.Freeze,
      StatusEffectType.Stun,
      StatusEffectType.Sleep
    };

    #region Resistance Lists
    /// <summary>
    /// Effects blocked outright by the Resistance or GreaterGuard status and resisted by DeltaRes
    /// in GetResistanceTo; it holds the same 14 types as resistRemovedEffects.
    /// </summary>
    static readonly List<StatusEffectType> resistance = new List<StatusEffectType> {
      StatusEffectType.Weakness,
      StatusEffectType.Chill,
      StatusEffectType.Charm,
      StatusEffectType.Freeze,
      StatusEffectType.MightDown,
      StatusEffectType.FinesseDown,
      StatusEffectType.ArmorDown,
      StatusEffectType.Restrain,
      StatusEffectType.Bleed,
      StatusEffectType.Burn,
      StatusEffectType.Stun,
      StatusEffectType.Poison,
      StatusEffectType.Sleep,
      StatusEffectType.Taunt
    };
    /// <summary>
    /// Effects stripped by a cleanse and counted for the negative-status objective in AddEffect.
    /// </summary>
    public static readonly List<StatusEffectType> resistRemovedEffects = new List<StatusEffectType> {
      StatusEffectType.Weakness,
      StatusEffectType.Chill,
      StatusEffectType.Charm,
      StatusEffectType.Freeze,
      StatusEffectType.MightDown,
      StatusEffectType.FinesseDown,
      StatusEffectType.ArmorDown,
      StatusEffectType.Restrain,
      StatusEffectType.Bleed,
      StatusEffectType.Burn,
      StatusEffectType.Stun,
      StatusEffectType.Poison,
      StatusEffectType.Sleep,
      StatusEffectType.Taunt
    };
    #endregion

    #region Effects List's
    /// <summary>
    /// Effects whose duration drops by one in ProcessTurnStartEffects; Stability is also in the end
    /// list, so it loses two per full turn when both phases run.
    /// </summary>
    static readonly List<StatusEffectType> turnStartTickDownEffects = new List<StatusEffectType>{
      StatusEffectType.Chill,
      StatusEffectType.Freeze,
      StatusEffectType.Guard,
      StatusEffectType.Stability,
      StatusEffectType.Regen,
      StatusEffectType.Bleed,
      StatusEffectType.Burn,
      StatusEffectType.Poison,
      StatusEffectType.Resistance,
      StatusEffectType.Immunity,
      StatusEffectType.Thorns,
      StatusEffectType.Evasion,
      StatusEffectType.CriticalUp,
      StatusEffectType.FrostArmor,
      StatusEffectType.Unaware
    };
    /// <summary>
    /// Effects whose duration drops by one in ProcessTurnEndEffects; an effect in neither list gets
    /// duration 0 in AddEffect and is never ticked.
    /// </summary>
    static readonly List<StatusEffectType> turnEndTickDownEffects = new List<StatusEffectType>{
      StatusEffectType.Weakness,
      StatusEffectType.Charm,
      StatusEffectType.MightUp,
      StatusEffectType.MightDown,
      StatusEffectType.FinesseUp,
      StatusEffectType.FinesseDown,
      StatusEffectType.ArmorUp,
      StatusEffectType.ArmorDown,
      StatusEffectType.Stability,
      StatusEffectType.Restrain,
      StatusEffectType.Stun,
      StatusEffectType.MoveUp,
      StatusEffectType.Sleep,
      StatusEffectType.Taunt,
      StatusEffectType.Marked
    };
    #endregion

    /// <summary>
    /// Deals damage to a single unit using simple math.
    /// </summary>
    /// <param name="baseDamage"></param>
    /// <param name="receiver"></param>
    public static void SimpleDamageUnit(int baseDamage, Unit receiver, bool reducedByArmor = false)
    {
        // Armor applies only when the caller asks; spike and collision damage calls leave it off.
        if (reducedByArmor)
        {
            baseDamage -= receiver.DeltaArmor;
        }

        // Floors damage at 1 before immunity, so 5 damage against 7 armor still deals 1, while
        // Immunity still brings it to 0.
        baseDamage = Mathf.Max(baseDamage, 1);

        if (receiver.HasStatusEffect(StatusEffectType.Immunity))
        {
            baseDamage = 0;
        }

        // Any hit wakes the receiver, even one that Immunity reduced to 0.
        RemoveEffect(receiver, StatusEffectType.Sleep);

        receiver.Damage(baseDamage);
    }

    /// <summary>
    /// Applies a team attack from several units to one receiver and returns a SkillResult with no
    /// instigator, so callers can show and score the hit.
    /// </summary>
    public static SkillResult TeamDamageUnit(List<Unit> instigators, Unit receiver, float baseDamage)
    {
        bool isCritical = false;
        float fullDamage = baseDamage;

        // Crits here come only from Freeze, Stun or Sleep, with no random roll; this check must
        // come before the Freeze and Sleep removal below, or it would never pass.
        if (receiver.canReceiveCrits && receiver.statusEffects.ContainsAnyOf(critInducingEffects))
        {
            isCritical = true;
            // The bonus comes from the base value, so base 10 becomes 15 and then, against armor
            // 4, deals 11.
            fullDamage += baseDamage * critMultiplier;
        }

        RemoveEffect(receiver, StatusEffectType.Freeze);
        RemoveEffect(receiver, StatusEffectType.Sleep);

        // Armor is subtracted after the crit bonus, and the result is floored at 1.
        fullDamage = Mathf.Max((fullDamage - receiver.DeltaArmor), 1);

        if (receiver.HasStatusEffect(StatusEffectType.Immunity))
        {
            fullDamage = 0;
        }

        SkillResult skillResult = new SkillResult(null, receiver);
        skillResult.receiver = receiver;
        skillResult.value = Mathf.RoundToInt(fullDamage);
        skillResult.critical = isCritical;

        // Each instigator that touches FrostArmor gets a one-turn Chill, through the normal
        // immunity and resistance checks.
        if (receiver.HasStatusEffect(StatusEffectType.FrostArmor))
        {
            foreach (Unit instigator in instigators)
            {
                DamageManager.TryToAddStatusEffect(instigator, StatusEffectType.Chill, 1);
            }
        }

        if (receiver.HasStatusEffect(StatusEffectType.Thorns))
        {
            foreach (Unit instigator in instigators)
            {
                // Thorns reflects the receiver's current armor as damage to every instigator,
                // whatever damage was dealt.
                instigator.MinorDamage(receiver.DeltaArmor, true);
                if (!instigator.IsAlive && instigator.team == Team.Enemy)
                {
                    AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_THORNSTATUSKILL);
                }
            }
        }

        // Compared against Health before Damage is applied; SecondChance stops the result from
        // counting as fatal.
        if (skillResult.value >= receiver.Health && !receiver.HasStatusEffect(StatusEffectType.SecondChance))
        {
            skillResult.fatalBlow = true;
        }

        // Feedback is shown before Damage, so it appears even when the hit kills.
        BattleScreen.Instance.ShowTeamAttackOnUnit(receiver);
        if (isCritical)
        {
            BattleScreen.Instance.ShowCriticalOnUnit(receiver);
        }
        receiver.Damage(skillResult.value);
        return skillResult;
    }

    /// <summary>
    /// The attacker is backstabbing when it stands on the tile directly behind the receiver, which
    /// is the receiver's coordinates minus its facing step.
    /// </summary>
    public static bool IsBackstabbing(Unit instigator, Unit receiver)
    {
        return instigator.CurrentTile.Coordinates == receiver.CurrentTile.Coordinates - receiver.LookDirection.AsGridDirection();
    }

    /// <summary>
    /// Same tile test, but from a tile the caster is not standing on yet, for previews.
    /// </summary>
    public static bool IsBackstabbing(Tile fromTile, Unit receiver)
    {
        return fromTile.Coordinates == receiver.CurrentTile.Coordinates - receiver.LookDirection.AsGridDirection();
    }

    /// <summary>
    /// Stability blocks swaps even for units that can otherwise be swapped.
    /// </summary>
    public static bool CanUnitBeSwapped(Unit unit)
    {
        return unit.canBeSwapped && !unit.HasStatusEffect(StatusEffectType.Stability);
    }

    /// <summary>
    /// Stability also blocks pushes, pulls and vortex pulls.
    /// </summary>
    public static bool CanUnitBeMoved(Unit unit)
    {
        return unit.canBeMoved && !unit.HasStatusEffect(StatusEffectType.Stability);
    }

    /// <summary>
    /// Returns the damage value of the instigators current attack
    /// Miss chance if handled by the UI visualizers
    /// </summary>
    /// <param name="instigator"></param>
    /// <param name="defender"></param>
    /// <returns></returns>
    public static int GetRawAttackDamage(Unit instigator, Unit defender)
    {
        // Might minus armor, floored at 1, so Might 3 against Armor 5 shows 1.
        return Mathf.Max(1, instigator.DeltaMight - defender.DeltaArmor);
    }

    public static int GetAttackDamageFromTile(Unit instigator, Unit defender, Tile tileOfAttack)
    {
        // Uses the same formula as GetRawAttackDamage.
        return Mathf.Max(1, instigator.DeltaMight - defender.DeltaArmor);
    }

    /// <summary>
    /// Returns the miss chance for the instigators current attack
    /// </summary>
    /// <param name="instigator"></param>
    /// <param name="defender"></param>
    /// <returns></returns>
    public static int GetGlanceChanceForAttack(Unit instigator, Unit receiver)
    {
        // Dodge can push this past 100, so the result is capped; nothing here sets a floor.
        int missChance = baseMissChance + receiver.DeltaDodgeChance;

        // A backstab can never glance, so it reports 0 before the cap is applied.
        if (receiver.canBeBackstabbed && IsBackstabbing(instigator, receiver))
        {
            return 0;
        }

        // With base 10 and DeltaDodgeChance 15 this returns 25; under Guard it returns 100.
        return Mathf.Min(missChance, 100);
    }

    /// <summary>
    /// Deals the skill damage to the receiver using simple math
    /// </summary>
    /// <param name="baseDamage"></param>
    /// <param name="receiver"></param>
    public static bool WillKill(int baseDamage, Unit receiver)
    {
        // Subtracts the receiver's Armor property, not DeltaArmor, then floors the result at 1 as
        // in SimpleDamageUnit.
        baseDamage -= receiver.Armor;
        baseDamage = Mathf.Max(baseDamage, 1);

        if (receiver.HasStatusEffect(StatusEffectType.Immunity))
        {
            baseDamage = 0;
        }

        // Ignores crits, backstabs and SecondChance; true when the reduced damage is at least
        // current Health.
        bool willKill = baseDamage >= receiver.Health;
        return willKill;
    }

    /// <summary>
    /// Fills a caller-supplied SkillResult with the value a skill would deal or heal from fromTile,
    /// with no random rolls and no changes to units.
    /// </summary>
    public static SkillResult PreviewValueResult(Unit instigator, Unit receiver, Tile fromTile, Skill skill, SkillResult skillResult)
    {
        float fullDamage = skill.CalculateSkillValue(instigator);

        // Heals skip armor, crits and immunity; the preview only notes that Bleed would be
        // removed, as ExecuteSkillValues does.
        if (skill.skillType == SkillType.Heal)
        {
            skillResult.value = Mathf.RoundToInt(fullDamage);
            if (receiver.HasStatusEffect(StatusEffectType.Bleed))
            {
                skillResult.AddRemovedEffect(StatusEffectType.Bleed);
            }
        }
        else
        {
            // Weakness halves only Damage-type skills.
            if (instigator.HasStatusEffect(StatusEffectType.Weakness) && skill.skillType == SkillType.Damage)
            {
                fullDamage *= weaknessMultiplier;
            }

            if (skill.canBackstab && (receiver.canBeBackstabbed) && IsBackstabbing(fromTile, receiver))
            {
                skillResult.backstab = true;

                // Set to 0 here, and the glance step below is skipped for backstabs, so it stays
                // 0.
                skillResult.glanceChance = 0;

                // Unlike execution, the preview can apply both backstab and crit, each scaling the
                // running total: 10 becomes 13, then 19.5, before armor.
                fullDamage += fullDamage * backstabMultiplier;
            }

            // Only guaranteed crits from Freeze, Stun or Sleep are previewed; the random crit
            // chance is not.
            if (skill.canCrit && receiver.canReceiveCrits && receiver.HasStatusEffect(critInducingEffects))
            {
                skillResult.critical = true;

                fullDamage += fullDamage * critMultiplier;
            }

            // Shows a percentage to the player instead of rolling for it.
            if (skill.canGlance && receiver.canBeGlanced && !skillResult.backstab)
            {
                skillResult.glanceChance = GetGlanceChanceForAttack(instigator, receiver);
            }

            // Armor, then the floor of 1, then immunity, in the same order as execution.
            fullDamage = Mathf.Max((fullDamage - receiver.DeltaArmor), 1);

            if (receiver.HasStatusEffect(StatusEffectType.Immunity))
            {
                fullDamage = 0;
            }

            // Uses the unrounded value, while execution compares the rounded one.
            if (fullDamage >= receiver.Health && !receiver.HasStatusEffect(StatusEffectType.SecondChance))
            {
                skillResult.fatalBlow = true;
            }
        }

        // A heal already set this value above; it is set again here from the same number.
        skillResult.value = Mathf.RoundToInt(fullDamage);
        return skillResult;
    }

    /// <summary>
    /// Lists the status effects a skill would apply, marking the result when any are blocked by the
    /// Resistance status or an innate immunity; unlike execution, it does not check GreaterGuard or
    /// roll resistance.
    /// </summary>
    public static SkillResult PreviewSkillEffects(Unit instigator, Unit receiver, Skill skill, SkillResult skillResult)
    {
        List<StatusModifier> skillEffects = skill.statusModifiers;
        for (int i = 0; i < skillEffects.Count; i++)
        {
            StatusModifier statusModifier = skill.statusModifiers[i];
            if (receiver.HasStatusEffect(StatusEffectType.Resistance) && resistance.Contains(statusModifier.effectType))
            {
                skillResult.resistedEffect = true;
                // A blocked effect is skipped and the rest are still checked, so one result can
                // show both resisted and applied effects.
                continue;
            }

            if (IsImmune(receiver, statusModifier.effectType))
            {
                skillResult.immuneToEffect = true;
                continue;
            }

            StatusEffect appliedEffect = new StatusEffect(statusModifier);
            skillResult.appliedEffects.Add(appliedEffect);
        }

        return skillResult;
    }

    /// <summary>
    /// Predicts start and end tiles and any collided unit for the skill's forced movement, without
    /// moving anything.
    /// </summary>
    public static SkillResult PreviewForcedMovementResult(Unit instigator, Unit receiver, Skill skill, SkillResult skillResult)
    {
        // Swap previews check CanUnitBeMoved, and the two units trade tiles.
        if (skill.forcedMovement.type == MovementType.Swap)
        {
            if (!CanUnitBeMoved(receiver))
                return skillResult;

            skillResult.fromTile = receiver.CurrentTile;
            skillResult.toTile = instigator.CurrentTile;
            return skillResult;
        }

        if (!CanUnitBeMoved(receiver))
            return skillResult;

        // Right is the fallback when the cast mode is neither Directional nor Automatic.
        LookDirection dirCast = LookDirection.Right;
        switch (skill.castMode)
        {
            case CastMode.Directional:
                dirCast = instigator.LookDirection;
                break;
            case CastMode.Automatic:
                dirCast = instigator.CurrentTile.GetDirection(receiver.CurrentTile);
                break;
        }

        if (skill.forcedMovement.type == MovementType.Pull)
        {
            // Pull travels opposite to the cast direction, toward the caster.
            dirCast = dirCast.Inverted();
        }

        skillResult.fromTile = receiver.CurrentTile;

        // Scans up to forcedMovement.value tiles from the receiver in the chosen direction.
        var tilesInDirection = RangeFinder.GetTilesInDirection(receiver.CurrentTile, dirCast, 1, skill.forcedMovement.value, 0, 0, false, true);

        Tile stoppingEffectTile = tilesInDirection.GetStoppingEffectTile();
        // A stopping tile effect ends the movement early, but only if the tile holding it is
        // empty.
        if (stoppingEffectTile && stoppingEffectTile.unit == null)
        {
            skillResult.toTile = stoppingEffectTile;
        }
        else
        {
            Tile lastTileInDirection = tilesInDirection.GetLast();
            if (lastTileInDirection)
            {
                // Running into a unit stops the receiver on the last empty tile before it; if
                // there is none, toTile stays unset.
                if (lastTileInDirection.unit)
                {
                    skillResult.impactedUnit = lastTileInDirection.unit;

                    if (lastTileInDirection.unit.team != instigator.team)
                    {
                        skillResult.impactedUnit = lastTileInDirection.unit;
                    }

                    Tile tileBeforeUnit = tilesInDirection.GetLastEmpty();
                    if (tileBeforeUnit)
                    {
                        skillResult.toTile = tileBeforeUnit;
                    }
                }
                else
                {
                    skillResult.toTile = lastTileInDirection;
                }
            }
            else
            {
                // No tiles in that direction means the receiver would not move.
                skillResult.toTile = receiver.CurrentTile;
            }
        }

        return skillResult;
    }

    /// <summary>
    /// Executes the effect of the ability, no damage randomization
    /// </summary>
    /// <param name="instigator">Need to know who to damage</param>
    /// <param name="targetTile">Need to know pushing direction</param>
    /// <param name="affectedTiles">Need to know the targets</param>
    /// <param name="skill">Need to know what we will do</param>
    public static void ExecuteSkill(Unit instigator, Tile targetTile, List<Tile> affectedTiles, Skill skill)
    {
        // Counts only enemies that took more than 0 damage from a Damage skill; these feed the
        // multi-hit objectives and the achievement below.
        int killsInSingleHit = 0;
        int enemiesHitInSingleHit = 0;
        // The unit list is taken once before any hits, so units pushed into or out of the area
        // mid-loop are neither added nor dropped.
        List<Unit> units = affectedTiles.GetUnits();

        // execute each skill result on each unit
        for (int i = 0; i < units.Count; i++)
        {
            Unit receiver = units[i];
            SkillResult skillResult = ExecuteSkillOnUnit(targetTile, instigator, receiver, skill);

            if (skill.skillType == SkillType.Damage)
            {
                if (skillResult.value > 0 && receiver.team == Team.Enemy)
                {
                    enemiesHitInSingleHit++;

                    if (skillResult.fatalBlow)
                    {
                        killsInSingleHit++;
                    }
                }
            }

            if (skillResult.critical)
            {
                DamageFlash.Flash();
                BattleScreen.Instance.ShowCriticalOnUnit(receiver);
            }
            if (skillResult.backstab)
            {
                BattleScreen.Instance.ShowBackstabOnUnit(receiver);
            }
            if (skillResult.immuneToEffect)
            {
                BattleScreen.Instance.ShowImmunityOnUnit(receiver);
            }
            if (skillResult.resistedEffect)
            {
                BattleScreen.Instance.ShowResistOnUnit(receiver);
            }
        }

        // Tile effects spawn only on tiles that hold no effect and no unit, checked after all hits
        // and movement.
        if (skill.HasTileEffectSpawn)
        {
            foreach (var tileInAffectedArea in affectedTiles)
            {
                if(!tileInAffectedArea.effect && !tileInAffectedArea.unit)
                    SpawnTileEffect(tileInAffectedArea, skill.tileEffectSpawn, instigator.team);
            }
        }

        // Four kills in one cast earns the multikill achievement.
        if (killsInSingleHit >= 4)
        {
            AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_MULTIKILL);
        }

        Objective objective;
        if (Objectives.TryGetObjective(ObjectiveType.DefeatMultipleEnemiesWithASingleAttack, out objective))
        {
            if (killsInSingleHit >= objective.amount)
            {
                Objectives.TryToCompleteObjective(objective, true);
            }
        }

        if (Objectives.TryGetObjective(ObjectiveType.DamageMultipleEnemiesWithASingleAttack, out objective))
        {
            if (enemiesHitInSingleHit >= objective.amount)
            {
                Objectives.TryToCompleteObjective(objective, true);
            }
        }

        // Teleport moves the caster itself after all hits, and only if the target tile is still
        // empty then.
        if (skill.forcedMovement.type == MovementType.Teleport && targetTile.unit == null)
        {
            instigator.SetOnTile(targetTile);
            CameraController.Instance.WorldLookAt(targetTile.LookPosition);
        }
    }

    /// <summary>
    /// Runs a whole skill on one receiver and returns the SkillResult that ExecuteSkill uses for
    /// feedback and counting.
    /// </summary>
    public static SkillResult ExecuteSkillOnUnit(Tile targetTile, Unit instigator, Unit receiver, Skill skill)
    {
        // Backstab and crit are decided before anything changes the units, so effects that a crit
        // depends on are checked before the damage step removes them.
        SkillResult skillResult = new SkillResult(instigator, receiver)
        {
            backstab = BackstabbedSkill(instigator, receiver, skill),
            critical = CriticalSkill(instigator, receiver, skill)
        };

        Objective objective;
        if (skillResult.backstab && Objectives.TryGetObjective(ObjectiveType.BackstabTheTargetEnemy, out objective))
        {
            if (objective.unitHash == receiver.hash)
            {
                Objectives.TryToCompleteObjective(objective, true);
            }
        }

        // Only a hit that is neither critical nor a backstab can glance, so the three bonuses
        // never combine in ExecuteSkillValues.
        if (!skillResult.critical && !skillResult.backstab)
        {
            skillResult.glanced = GlancedSkill(instigator, receiver, skill);
            if (skillResult.glanced)
            {
                BattleScreen.Instance.ShowGlanceOnUnit(receiver);
            }
        }

        if (skill.HasValueModifier)
        {
            if (instigator.team == Team.Player && Objectives.TryGetObjective(ObjectiveType.AttackAnEnemyFromXDistance, out objective))
            {
                // Distance is measured from the caster's tile before any forced movement.
                if (instigator.CurrentTile.DistanceTo(receiver.CurrentTile) >= objective.amount)
                {
                    Objectives.TryToCompleteObjective(objective, true);
                }
            }

            // Must run before forced movement, which reads skillResult.value for collision damage.
            ExecuteSkillValues(instigator, receiver, skill, skillResult);
        }

        if (skill.HasStatusModifiers)
        {
            // Obstacles never receive status effects from skills.
            if (receiver is Obstacle == false)
            {
                ExecuteSkillEffects(instigator, receiver, skill, skillResult);
            }
        }

        if (skill.HasForcedMovement)
        {
            ExecuteForcedMovement(targetTile ,instigator, receiver, skill.forcedMovement, skillResult);
        }

        // FocusGain and Cleanse apply to every receiver, even one that died or resisted; other
        // modifier types are handled in ExecuteSkillValues or not here.
        foreach (SkillModifier skillModifier in skill.skillModifiers)
        {
            switch (skillModifier.type)
            {
                case SkillModifierType.FocusGain:
                    receiver.AddFocus(skillModifier.value);
                    break;
                case SkillModifierType.Cleanse:
                    RemoveCleansableEffects(receiver);
                    break;
            }
        }

        // A player backstab that kills an enemy earns its achievement; fatalBlow is set by
        // ExecuteSkillValues.
        if(skillResult.backstab && skillResult.fatalBlow && receiver.team == Team.Enemy && (instigator.team == Team.Player))
        {
            AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_BACKSTABKILL);
        }

        return skillResult;

    }

    /// <summary>
    /// Executes the skill value calculation based on instigator and receiver attributes and stat multipliers
    /// </summary>
    /// <param name="instigator"></param>
    /// <param name="receiver"></param>
    /// <param name="skill"></param>
    /// <param name="skillResult"></param>
    /// <returns></returns>
    private static SkillResult ExecuteSkillValues(Unit instigator, Unit receiver, Skill skill, SkillResult skillResult)
    {
        // Callers in this file only reach here when HasValueModifier is true; this branch just
        // plays the hit reaction for a valueless Damage skill.
        if (!skill.HasValueModifier)
        {
            if (skill.skillType == SkillType.Damage)
            {
                receiver.HitMessage();
            }
            return skillResult;
        }

        float skillValue = skill.CalculateSkillValue(instigator);
        float fullValue = skillValue;

        if (instigator.HasStatusEffect(StatusEffectType.Weakness) && skill.skillType == SkillType.Damage)
        {
            // Halves skillValue as well as fullValue, so later bonuses are taken from the weakened
            // base: 10 becomes 5, and a backstab adds 1.5 for 6.5.
            fullValue = skillValue *= weaknessMultiplier;
        }

        // Only one bonus applies, backstab first; ExecuteSkillOnUnit already keeps glance apart
        // from the other two.
        if (skillResult.backstab)
        {
            fullValue += skillValue * backstabMultiplier;
        }
        else if (skillResult.glanced)
        {
            fullValue *= glanceMultiplier;
        }
        else if (skillResult.critical)
        {
            fullValue += skillValue * critMultiplier;
        }

        // Heals skip armor and immunity, and every heal cures Bleed.
        if (skill.skillType == SkillType.Heal)
        {
            skillResult.value = Mathf.RoundToInt(fullValue);
            receiver.Heal(skillResult.value);
            RemoveEffect(receiver, StatusEffectType.Bleed);
        }
        else
        {
            // The switch only wraps its when guard; the armor branch runs when no IgnoreArmor
            // modifier is present.
            switch (skill.skillModifiers)
            {
                case var _ when skill.skillModifiers.Find(modifier => modifier.type == SkillModifierType.IgnoreArmor) is
                    null:
                    fullValue = Mathf.Max((fullValue - receiver.DeltaArmor), 1);
                    break;
                default:
                    break;
            }

            if (receiver.HasStatusEffect(StatusEffectType.Immunity))
            {
                fullValue = 0;
            }

            // Damage wakes and thaws the receiver; crit was decided earlier, so this removal
            // cannot affect it.
            RemoveEffect(receiver, StatusEffectType.Freeze);
            RemoveEffect(receiver, StatusEffectType.Sleep);

            skillResult.value = Mathf.RoundToInt(fullValue);
            // Compared against Health before Damage; SecondChance stops the hit from counting as
            // fatal.
            if (skillResult.value >= receiver.Health && !receiver.HasStatusEffect(StatusEffectType.SecondChance))
            {
                skillResult.fatalBlow = true;

                // The one-hit-kill achievement needs a player to kill an enemy that was at full
                // health.
                if (instigator.team == Team.Player && receiver.team == Team.Enemy && (receiver.Health == receiver.MaxHealth))
                {
                    AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_ONEHITKILL);
                }

                // Counts an enemy that kills its own ally while under Charm.
                if (instigator.team == Team.Enemy && instigator.team == receiver.team && instigator.HasStatusEffect(StatusEffectType.Charm) &&
                    Objectives.TryGetObjective(ObjectiveType.MakeAnEnemyDefeatItsAlly, out Objective charmedDeathObjective))
                {
                    Objectives.TryToCompleteObjective(charmedDeathObjective, true);
                }
            }

            receiver.Damage(skillResult.value);

            if (receiver.HasStatusEffect(StatusEffectType.Thorns))
            {
                // Thorns reflects the receiver's current armor to the instigator after the hit.
                instigator.MinorDamage(receiver.DeltaArmor, true);
                if (!instigator.IsAlive && instigator.team == Team.Enemy)
                {
                    AbstractMessenger<AchievementMessages>.Broadcast(AchievementMessages.CompleteAchievement, AchievementsEnum.ACH_THORNSTATUSKILL);
                }
            }

            if (receiver.HasStatusEffect(StatusEffectType.FrostArmor))
            {
                DamageManager.TryToAddStatusEffect(instigator, StatusEffectType.Chill, 1);
            }

            switch (skill.skillModifiers)
            {
                // LifeDrain heals the instigator by the full damage dealt, after armor and
                // immunity, so an immune receiver gives 0.
                case var _ when skill.skillModifiers.Find(modifier => modifier.type == SkillModifierType.LifeDrain) is
                    SkillModifier lifedrainModifier:
                    instigator.Heal(skillResult.value);
                    break;
                default:
                    break;
            }

            switch (skill.skillModifiers)
            {
                // ManaDrain uses the same number both to restore the instigator's mana and to burn
                // the receiver's.
                case var _ when skill.skillModifiers.Find(modifier => modifier.type == SkillModifierType.ManaDrain) is
                    SkillModifier manadrainModifier:
                    instigator.RestoreMana(skillResult.value);
                    receiver.ManaBurn(skillResult.value);
                    break;
                default:
                    break;
            }
        }

        return skillResult;
    }

    /// <summary>
    /// Executes the correct skill effects
    /// </summary>
    /// <param name="receiver"></param>
    /// <returns></returns>
    private static SkillResult ExecuteSkillEffects(Unit instigator, Unit receiver, Skill skill, SkillResult skillResult)
    {
        // A receiver killed by this skill's damage gets no effects.
        if (!receiver.IsAlive) return skillResult;

        List<StatusModifier> skillEffects = skill.statusModifiers;

        for (int i = 0; i < skillEffects.Count; i++)
        {
            StatusModifier statusModifier = skill.statusModifiers[i];

            // The checks run in order: innate immunity, then the Resistance or GreaterGuard
            // statuses, then Charm on an ally, then a resistance roll; the first that blocks skips
            // that effect.
            if (IsImmune(receiver, statusModifier.effectType))
            {
                skillResult.immuneToEffect = true;
                continue;
            }

            if (IsResistant(receiver, statusModifier.effectType) || IsGuarded(receiver, statusModifier.effectType))
            {
                skillResult.resistedEffect = true;
                continue;
            }

            // Charm has no effect on the caster's own team.
            if (statusModifier.effectType == StatusEffectType.Charm && instigator.team == receiver.team)
            {
                skillResult.resistedEffect = true;
                continue;
            }

            if (RollStatusResistance(receiver, statusModifier.effectType))
            {
                skillResult.resistedEffect = true;
                continue;
            }

            // Duration comes from the modifier and the instigator is recorded as the source;
            // AddEffect may still set duration to 0 for types outside both tick lists.
            StatusEffect effect = new StatusEffect(statusModifier)
            {
                duration = statusModifier.duration,
                sourceUnit = instigator
            };
            
            AddEffect(receiver, effect);
        }

        return skillResult;
    }

    /// <summary>
    /// Moves the receiver for a skill and records fromTile, toTile and any collided unit in
    /// skillResult.
    /// </summary>
    private static SkillResult ExecuteForcedMovement(Tile targetTile, Unit instigator, Unit receiver, ForcedMovement forcedMovement, SkillResult skillResult)
    {
        var movementType = forcedMovement.type;
        if (movementType == MovementType.Swap)
        {
            // Swaps check CanUnitBeSwapped, unlike the preview, and a refusal is reported as
            // immunity.
            if (!CanUnitBeSwapped(receiver))
            {
                skillResult.immuneToEffect = true;
                return skillResult;
            }

            skillResult.fromTile = receiver.CurrentTile;
            skillResult.toTile = instigator.CurrentTile;

            // The receiver's tile is saved first because SetOnTile changes CurrentTile before the
            // instigator moves.
            Tile oldTile = receiver.CurrentTile;
            receiver.SetOnTile(instigator.CurrentTile);
            instigator.SetOnTile(oldTile);
            return skillResult;
        }

        if (!CanUnitBeMoved(receiver))
            return skillResult;

        LookDirection dirCast;

        if (movementType == MovementType.Vortex)
        {
            // A receiver already on the vortex centre stays put; otherwise it is pulled toward
            // targetTile.
            if (receiver.CurrentTile == targetTile) return skillResult;
           
            dirCast = receiver.CurrentTile.GetDirection(targetTile);
        }
        else if (movementType == MovementType.Push)
        {
            // Push moves away from the caster; Pull and any other type move toward it.
            dirCast = instigator.CurrentTile.GetDirection(receiver.CurrentTile);
        }
        else
        {
            dirCast = receiver.CurrentTile.GetDirection(instigator.CurrentTile);
        }

        skillResult.fromTile = receiver.CurrentTile;

        List<Tile> tilesInDirection = RangeFinder.GetTilesInDirection(receiver.CurrentTile, dirCast, 1 , forcedMovement.value, 0, 0, false, true);

        Tile stoppingEffectTile = tilesInDirection.GetStoppingEffectTile();
        if (stoppingEffectTile && stoppingEffectTile.unit == null)
        {
            // A receiver killed earlier in this skill is not moved onto the stopping effect.
            if (receiver.IsAlive)
            {
                // The effect's hash is read before the unit is placed, for the objective check
                // that follows.
                int tileEffectHash = stoppingEffectTile.effect.hash;
                receiver.SetOnTile(stoppingEffectTile);
                TryToCompletePushOnTileObjective(receiver, tileEffectHash);
            }
        }
        else
        {
            Tile lastTileInDirection = tilesInDirection.GetLast();
            if (lastTileInDirection)
            {
                Unit impactedUnit = lastTileInDirection.unit;
                if (impactedUnit)
                {
                    skillResult.impactedUnit = impactedUnit;

                    // Collision damage and objectives apply only when the collided unit is on
                    // another team; an ally still stops the receiver.
                    if (impactedUnit.team != instigator.team)
                    {
                        if (impactedUnit is SpikedHazard spikedUnit)
                        {
                            // Spikes hurt the receiver only when one of them faces back along the
                            // push, the inverse of dirCast.
                            if (spikedUnit.GetSpikeDirections().Contains(dirCast.Inverted()))
                            {
                                // Spike damage ignores armor, since reducedByArmor is left false.
                                DamageManager.SimpleDamageUnit(spikedUnit.spikeDamage, receiver);

                                spikedUnit.PlaySparkParticle();
                            }
                        }
                        else
                        {
                            // The collided unit takes half the skill's damage, with integer
                            // division and no armor, so 7 deals 3; a heal or zero value deals
                            // nothing.
                            if(skillResult.value > 0)
                                DamageManager.SimpleDamageUnit(skillResult.value / 2, impactedUnit);
                        }
                        
                        TryToCompletePushAgainstUnitObjectives(instigator, receiver, impactedUnit);
                    }

                    Tile tileBeforeUnit = tilesInDirection.GetLastEmpty();
                    // Spikes may have killed the receiver, so it is placed only if still alive and
                    // an empty tile exists.
                    if (tileBeforeUnit && receiver.IsAlive)
                    {
                        receiver.SetOnTile(tileBeforeUnit);
                    }
                }
                else if (receiver.IsAlive)
                {
                    receiver.SetOnTile(lastTileInDirection);
                }
            }
        }

        // Read back from the unit, so when nothing moved it equals fromTile.
        skillResult.toTile = receiver.CurrentTile;

        return skillResult;
    }

    /// <summary>
    /// Grants push-into-unit objectives; only pushes made by a player unit count.
    /// </summary>
    private static void TryToCompletePushAgainstUnitObjectives(Unit instigator, Unit receiver, Unit impactedUnit)
    {
        if (instigator.team != Team.Player)
            return;

        // Neutral units count as obstacles for these objectives.
        if (impactedUnit.team == Team.Neutral)
        {
            if (Objectives.TryGetObjective(ObjectiveType.PushAnEnemyAgainstAnObstacle, out Objective pushAgainstObstacle))
            {
                Objectives.TryToCompleteObjective(pushAgainstObstacle, true);
            }

            if (Objectives.TryGetObjective(ObjectiveType.PushAnEnemyAgainstTheTargetObstacle, out Objective pushAgainstSpecificObstacle) && pushAgainstSpecificObstacle.unitHash == impactedUnit.hash)
            {
                Objectives.TryToCompleteObjective(pushAgainstSpecificObstacle, true);
            }
        }
        else
        {
            // Counts only an enemy pushed into another enemy.
            if (receiver.team == Team.Enemy && impactedUnit.team == Team.Enemy && Objectives.TryGetObjective(ObjectiveType.PushAnEnemyAgainstItsAllies, out Objective pushAgainstAllies))
            {
                Objectives.TryToCompleteObjective(pushAgainstAllies, true);
            }
        }
    }

    /// <summary>
    /// Grants tile-effect objectives when a non-player unit ends on a stopping effect; the kill
    /// objectives check IsAlive after the unit was placed.
    /// </summary>
    public static void TryToCompletePushOnTileObjective(Unit receiver, int tileEffectHash)
    {
        if (receiver.team == Team.Player)
            return;

        if (Objectives.TryGetObjective(ObjectiveType.PushAnEnemyAgainstATileEffect, out Objective pushAgainstTile))
        {
            Objectives.TryToCompleteObjective(pushAgainstTile, true);
        }

        // Several target-effect objectives can be active at once, so each one is matched by the
        // effect's hash.
        if (Objectives.TryGetObjectives(ObjectiveType.PushAnEnemyAgainstTheTargetTileEffect, out List<Objective> pushAgainstTiles))
        {
            for (int i = 0; i < pushAgainstTiles.Count; i++)
            {
                Objective objective = pushAgainstTiles[i];
                if (objective.tileEffectHash == tileEffectHash)
                {
                    Objectives.TryToCompleteObjective(objective, true);
                }
            }
        }

        // A unit dead at this point completes both the tile-effect and hazard kill objectives.
        if (!receiver.IsAlive && Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithATileEffect, out Objective defeatAnyKillObjective))
        {
            Objectives.TryToCompleteObjective(defeatAnyKillObjective, true);
        }
        if (!receiver.IsAlive && Objectives.TryGetObjective(ObjectiveType.DefeatAnEnemyWithAHazard, out Objective defeatAnyHazardObjective))
        {
            Objectives.TryToCompleteObjective(defeatAnyHazardObjective, true);
        }

        if (!receiver.IsAlive && Objectives.TryGetObjectives(ObjectiveType.DefeatAnEnemyWithTheTargetTileEffect, out List<Objective> killObjectives))
        {
            for (int i = 0; i < killObjectives.Count; i++)
            {
                Objective objective = killObjectives[i];
                if (objective.tileEffectHash == tileEffectHash)
                {
                    Objectives.TryToCompleteObjective(objective, true);
                }
            }
        }

        // Needs both the named unit and the named effect to match.
        if (!receiver.IsAlive && Objectives.TryGetObjective(ObjectiveType.DefeatTheTargetEnemyWithTheTargetTileEffect, out Objective targetKillObjective))
        {
            if (targetKillObjective.unitHash == receiver.hash && targetKillObjective.tileEffectHash == tileEffectHash)
            {
                Objectives.TryToCompleteObjective(targetKillObjective, true);
            }
        }
    }

    /// <summary>
    /// Rolls a glance only for skills that deal a value against receivers that can glance.
    /// </summary>
    static bool GlancedSkill(Unit instigator, Unit receiver, Skill skill)
    {
        if (!skill.canGlance || !receiver.canBeGlanced)
            return false;

        if (!skill.HasValueModifier)
            return false;

        int totalDodge = baseMissChance + receiver.DeltaDodgeChance;
        int randomRoll = UnityEngine.Random.Range(0, 100);
        // Range(0, 100) gives 0 to 99 and the test is <=, so a total of 10 glances on 11 rolls out
        // of 100; at 99 or more it always glances.
        return randomRoll <= totalDodge;
    }

    /// <summary>
    /// Rolls a crit for one hit; the guaranteed cases are checked before the random roll.
    /// </summary>
    static bool CriticalSkill(Unit instigator, Unit receiver, Skill skill)
    {
        if (!skill.canCrit || !receiver.canReceiveCrits)
            return false;

        // A disabling effect guarantees crits only for Damage skills that deal a value.
        if (skill.HasValueModifier && receiver.HasStatusEffect(critInducingEffects) && skill.skillType == SkillType.Damage)
        {
            return true;
        }

        // A unit whose hash equals DCHashes.Fren always crits Marked receivers, whatever the skill
        // type.
        if (instigator.hash == DCHashes.Fren && receiver.HasStatusEffect(StatusEffectType.Marked))
        {
            return true;
        }

        int finalCrit = baseCritChance + instigator.DeltaCritChance;
        int randomRoll = UnityEngine.Random.Range(0, 100);
        // Uses the same <= test, so a 5 percent chance crits on 6 rolls out of 100.
        return randomRoll <= finalCrit;
    }

    static bool BackstabbedSkill(Unit instigator, Unit receiver, Skill skill)
    {
        // Heals never backstab, and neither do skills that deal no value.
        if (!skill.canBackstab || !receiver.canBeBackstabbed || skill.skillType == SkillType.Heal)
            return false;

        return skill.HasValueModifier && IsBackstabbing(instigator, receiver);
    }

    #region Status Effects

    /// <summary>
    /// Adds or refreshes a full StatusEffect, then checks the negative-status objective and shows
    /// the effect's name over the unit.
    /// </summary>
    public static void AddEffect(Unit unit, StatusEffect effect)
    {
        // GreaterGuard is not checked here; callers such as ExecuteSkillEffects and
        // TryToAddStatusEffect check it first.
        if (IsImmune(unit, effect.type) || IsResistant(unit, effect.type))
        {
            return;
        }

        StatusEffect existingEffect = unit.GetStatusEffect(effect.type);
        // Runs before the refresh below, so an existing effect outside both tick lists is
        // refreshed with 0.
        if (!turnStartTickDownEffects.Contains(effect.type) &&
            !turnEndTickDownEffects.Contains(effect.type))
        {
            // effect is permanent
            effect.duration = 0;
        }

        if (existingEffect != null)
        {
            // A permanent existing effect is left as it is, and ApplyEffectChanges is not run
            // again, so repeated buffs never stack stat changes.
            if (!existingEffect.permanent)
            {
                existingEffect.Refresh(effect.duration);
            }
        }
        else
        {
            unit.statusEffects.Add(effect);
            ApplyEffectChanges(unit, effect.type);
        }

        Objective statusWithXDurationObjective;
        if (Objectives.TryGetObjective(ObjectiveType.InflictXNegativeStatusesOnAnEnemy, out statusWithXDurationObjective))
        {
            // Skips the scan when the unit cannot have enough effects; otherwise it counts only
            // cleansable effects.
            if (unit.statusEffects.Count >= statusWithXDurationObjective.amount)
            {
                int statusCount = 0;
                for (int i = 0; i < unit.statusEffects.Count; i++)
                {
                    if (resistRemovedEffects.Contains(unit.statusEffects[i].type))
                    {
                        statusCount++;
                        // Completes once, when the running count equals the required amount, not
                        // on every count past it.
                        if (statusCount == statusWithXDurationObjective.amount)
                        {
                            Objectives.TryToCompleteObjective(statusWithXDurationObjective, true);
                        }
                    }
                }
            }
        }

        unit.OnUnitStatusChanged?.Invoke(unit);
        BattleScreen.Instance.ShowMessageOnUnit(unit, effect.LocalizedName);
    }

    /// <summary>
    /// Lighter variant that adds or refreshes an effect for one turn without a message, a
    /// status-changed event or the objective check.
    /// </summary>
    public static void AddEffect(Unit unit, StatusEffectType effectType)
    {
        if (IsImmune(unit, effectType) || IsResistant(unit, effectType))
        {
            return;
        }

        // Check if status effect already exists
        StatusEffect existingEffect = unit.GetStatusEffect(effectType);
        if (existingEffect != null)
        {
            // Refreshes to 1 without checking the permanent flag.
            existingEffect.Refresh(1);
            return;
        }

        // Create the new Status Effect
        StatusEffect newEffect = new StatusEffect(effectType, 1);

        if (!turnStartTickDownEffects.Contains(newEffect.type) &&
            !turnEndTickDownEffects.Contains(newEffect.type))
        {
            // effect is permanent
            newEffect.duration = 0;
        }

        unit.statusEffects.Add(newEffect);
        ApplyEffectChanges(unit, effectType);
    }
    
    /// <summary>
    /// Adds an effect from game events such as FrostArmor, showing immune or resisted feedback
    /// instead of failing silently.
    /// </summary>
    public static void TryToAddStatusEffect(Unit unit, StatusEffectType effectType, int duration = 1)
    {
        // Obstacles never receive status effects.
        if (unit is Obstacle) return;
        
        if (IsImmune(unit, effectType))
        {
            BattleScreen.Instance.ShowImmunityOnUnit(unit);
            return;
        }

        if (IsResistant(unit, effectType) || IsGuarded(unit, effectType))
        {
            BattleScreen.Instance.ShowResistOnUnit(unit);
            return;
        }

        // A duration of 0 is also passed as the third constructor argument.
        AddEffect(unit, new StatusEffect(effectType, duration, duration == 0));
    }

    /// <summary>
    /// Removes the first effect of that type, undoes its stat changes and raises the status-changed
    /// event; returns false when the unit has none.
    /// </summary>
    public static bool RemoveEffect(Unit unit, StatusEffectType effectType)
    {
        StatusEffect effectToRemove = unit.statusEffects.Find(effect => effect.type == effectType);

        if (effectToRemove == null)
        {
            return false;
        }

        unit.statusEffects.Remove(effectToRemove);
        RemoveEffectChanges(unit, effectType);
        unit.OnUnitStatusChanged?.Invoke(unit);

        return true;
    }

    /// <summary>
    /// True only while the unit carries the Resistance status and the type is in the resistance
    /// list.
    /// </summary>
    public static bool IsResistant(Unit unit, StatusEffectType effectType)
    {
        return unit.HasStatusEffect(StatusEffectType.Resistance) && resistance.Contains(effectType);
    }

    /// <summary>
    /// GreaterGuard blocks the same types as Resistance.
    /// </summary>
    public static bool IsGuarded(Unit unit, StatusEffectType effectType)
    {
        return unit.HasStatusEffect(StatusEffectType.GreaterGuard) && resistance.Contains(effectType);
    }

    /// <summary>
    /// Checks the unit's own immunities list, not the Immunity status effect, which only zeroes
    /// damage.
    /// </summary>
    public static bool IsImmune(Unit unit, StatusEffectType effectType)
    {
        return unit.immunities.Contains(effectType);
    }

    static bool RollStatusResistance (Unit receiver, StatusEffectType effectType)
    {
        int rollResultInt = UnityEngine.Random.Range(0, 100);
        // Uses a strict less-than, so a resistance of 30 resists on 30 rolls out of 100, and 100
        // or more always resists.
        return rollResultInt < GetResistanceTo(receiver, effectType);
    }

    public static int GetResistanceTo(Unit unit, StatusEffectType effectType)
    {
        // Immune units and obstacles return 100, Resistance returns 101 and GreaterGuard 102; each
        // is at least 100, so the roll always resists, and callers can tell the reasons apart by
        // value.
        if(IsImmune(unit, effectType) || unit is Obstacle)
        {
            return 100;
        }
        if(IsResistant(unit, effectType))
        {
            return 101;
        }
        if(IsGuarded(unit, effectType))
        {
            return 102;
        }
        // Only the 14 resistable negative effects use the unit's DeltaRes; every other type
        // returns 0 and is never resisted by the roll.
        switch (effectType)
        {
            case StatusEffectType.Weakness:
            case StatusEffectType.Chill:
            case StatusEffectType.Charm:
            case StatusEffectType.Freeze:
            case StatusEffectType.MightDown:
            case StatusEffectType.FinesseDown:
            case StatusEffectType.ArmorDown:
            case StatusEffectType.Restrain:
            case StatusEffectType.Bleed:
            case StatusEffectType.Burn:
            case StatusEffectType.Stun:
            case StatusEffectType.Poison:
            case StatusEffectType.Sleep:
            case StatusEffectType.Taunt:
                return unit.DeltaRes;
            default:
                return 0;
        }
    }

    public static void ApplyEffectChanges(Unit unit, StatusEffectType effectType)
    {
        switch (effectType)
        {
            case StatusEffectType.Chill:
                // Chill caps current action points at 1 as soon as it lands.
                if (unit.ActionPoints > 1)
                {
                    unit.ActionPoints = 1;
                }
                break;

            case StatusEffectType.MightUp:
                // The change is recomputed from the current stat on removal, so it cancels exactly
                // only if Might is the same at both times.
                unit.BuffMight += GetMightBuffChange(unit); ;
                break;
            case StatusEffectType.MightDown:
                unit.BuffMight -= GetMightBuffChange(unit);
                break;

            case StatusEffectType.FinesseUp:
                unit.BuffFinesse += GetFinnesseBuffChange(unit); ;
                break;
            case StatusEffectType.FinesseDown:
                unit.BuffFinesse -= GetFinnesseBuffChange(unit);
                break;

            case StatusEffectType.ArmorUp:
                unit.BuffArmor += GetArmorBuffChange(unit); ;
                break;
            case StatusEffectType.ArmorDown:
                unit.BuffArmor -= GetArmorBuffChange(unit);
                break;

            // Both guards add the same dodge and set the guarding state; RemoveEffectChanges
            // undoes each.
            case StatusEffectType.Guard:
            case StatusEffectType.GreaterGuard:
                unit.BuffDodgeChance += guardGlanceChance;
                unit.SetGuarding(true);
                break;

            case StatusEffectType.Resistance:
                // Gaining Resistance cleanses the negative effects the unit already has.
                RemoveCleansableEffects(unit);
                break;

            case StatusEffectType.Focus:
                // Focus and GreaterFocus replace each other; removing the other one first undoes
                // its bonuses, so they never stack.
                if (unit.HasStatusEffect(StatusEffectType.GreaterFocus))
                {
                    RemoveEffect(unit, StatusEffectType.GreaterFocus);
                }

                unit.BuffDodgeChance += minorFocusMissChance;
                break;

            case StatusEffectType.GreaterFocus:
                if (unit.HasStatusEffect(StatusEffectType.Focus))
                {
                    RemoveEffect(unit, StatusEffectType.Focus);
                }

                unit.BuffDodgeChance += minorFocusMissChance;
                unit.BuffCriticalChance += majorFocusCritChance;
                break;
            case StatusEffectType.MoveUp:
                unit.BuffMovement += moveUpMoveIncrease;
                break;
            case StatusEffectType.CriticalUp:
                unit.BuffCriticalChance += criticalUpChance;
                break;
            case StatusEffectType.Evasion:
                unit.BuffDodgeChance += evasionUpChance;
                break;
             // Charm changes no stats here.
             case StatusEffectType.Charm:
                break;
        }
    }

    public static int GetMightBuffChange(Unit receiver)
    {
        // Might 7 gives 7 times 0.3, or 2.1, which rounds to 2; Might 0 or 1 still gives 1 because
        // of the floor.
        return Mathf.RoundToInt(Mathf.Max(1, receiver.Might * attributeBuffModifier));
    }

    public static int GetFinnesseBuffChange(Unit receiver)
    {
        return Mathf.RoundToInt(Mathf.Max(1, receiver.Finesse * attributeBuffModifier));
    }

    public static int GetArmorBuffChange(Unit receiver)
    {
        return Mathf.RoundToInt(Mathf.Max(1, receiver.Armor * attributeBuffModifier));
    }

    public static void RemoveCleansableEffects(Unit unit)
    {
        // Walks backwards because RemoveEffect shrinks the list being iterated.
        for (int i = unit.statusEffects.Count - 1; i >= 0; i--)
        {
            var effect = unit.statusEffects[i].type;
            if (resistRemovedEffects.Contains(effect))
            {
                RemoveEffect(unit, effect);
            }
        }

        // Called once after all removals.
        unit.Refresh();
    }

    /// <summary>
    /// Dispels both buffs and debuffs, keeping any type not named in the switch, such as Guard or
    /// Focus.
    /// </summary>
    public static void RemoveAllDispellableEffects(Unit unit)
    {
        for (int i = unit.statusEffects.Count - 1; i >= 0; i--)
        {
            var effect = unit.statusEffects[i].type;
            switch (effect)
            {
                case StatusEffectType.Immunity:
                    // An Immunity the unit started with survives dispel; one gained later is
                    // removed.
                    if (unit.startEffects.Contains(effect))
                        continue;
                    break;
                case StatusEffectType.Weakness:
                case StatusEffectType.Chill:
                case StatusEffectType.Charm:
                case StatusEffectType.Freeze:
                case StatusEffectType.MightUp:
                case StatusEffectType.MightDown:
                case StatusEffectType.FinesseUp:
                case StatusEffectType.FinesseDown:
                case StatusEffectType.ArmorUp:
                case StatusEffectType.ArmorDown:
                case StatusEffectType.Stability:
                case StatusEffectType.Regen:
                case StatusEffectType.Resistance:
                case StatusEffectType.Restrain:
                case StatusEffectType.Bleed:
                case StatusEffectType.Burn:
                case StatusEffectType.Stun:
                case StatusEffectType.Evasion:
                case StatusEffectType.CriticalUp:
                case StatusEffectType.Poison:
                case StatusEffectType.MoveUp:
                case StatusEffectType.SecondChance:
                case StatusEffectType.Sleep:
                case StatusEffectType.Taunt:
                case StatusEffectType.Rage:
                case StatusEffectType.Thorns:
                case StatusEffectType.FrostArmor:
                case StatusEffectType.Unaware:
                case StatusEffectType.Marked:
                    break;
                default:
                    continue;
            }

            RemoveEffect(unit, effect);
        }

        unit.Refresh();
    }

    /// <summary>
    /// Reverses ApplyEffectChanges for one type; Chill is not undone, so the lost action points
    /// stay lost.
    /// </summary>
    static void RemoveEffectChanges(Unit unit, StatusEffectType effectType)
    {
        switch (effectType)
        {
            case StatusEffectType.MightUp:
                unit.BuffMight -= GetMightBuffChange(unit);
                ;
                break;
            case StatusEffectType.MightDown:
                unit.BuffMight += GetMightBuffChange(unit);

                break;

            case StatusEffectType.FinesseUp:
                unit.BuffFinesse -= GetFinnesseBuffChange(unit);
                break;
            case StatusEffectType.FinesseDown:
                unit.BuffFinesse += GetFinnesseBuffChange(unit);
                break;

            case StatusEffectType.ArmorUp:
                unit.BuffArmor -= GetArmorBuffChange(unit);
                break;
            case StatusEffectType.ArmorDown:
                unit.BuffArmor += GetArmorBuffChange(unit);
                break;

            case StatusEffectType.Guard:
                unit.BuffDodgeChance -= guardGlanceChance;
                unit.SetGuarding(false);

                break;
            case StatusEffectType.GreaterGuard:
                unit.BuffDodgeChance -= guardGlanceChance;
                unit.SetGuarding(false);
                break;

            case StatusEffectType.Focus:
                unit.BuffDodgeChance -= minorFocusMissChance;
                break;

            case StatusEffectType.GreaterFocus:
                unit.BuffDodgeChance -= minorFocusMissChance;
                unit.BuffCriticalChance -= majorFocusCritChance;
                break;
            case StatusEffectType.MoveUp:
                unit.BuffMovement -= moveUpMoveIncrease;
                break;
            case StatusEffectType.CriticalUp:
                unit.BuffCriticalChance -= criticalUpChance;
                break;
            case StatusEffectType.Evasion:
                unit.BuffDodgeChance -= evasionUpChance;
                break;
            // Losing Unaware turns the unit's AI brain back on and clears its tiles, when it has
            // one.
            case StatusEffectType.Unaware:
                if(unit.Brain != null)
                {
                    unit.Brain.shouldActivate = true;
                    unit.Brain.CleanUpTiles();
                }
                break;
        }
    }

    #endregion

    #region Start/End Turn Processing Methods
    /// <summary>
    /// Coroutine for a unit's turn start that runs each effect's start logic in turn, waiting on
    /// each effect's flash pause.
    /// </summary>
    public static IEnumerator ProcessPrePhaseStatusEffects(Unit unit)
    {
        // Goes backwards because ProcessTurnStartEffects can remove the current effect.
        for (int i = unit.statusEffects.Count - 1; i >= 0; i--)
        {
            // Yielding the nested enumerator makes the outer coroutine wait until that effect
            // finishes.
            yield return ProcessTurnStartEffects(unit, unit.statusEffects[i]);
        }

        unit.OnUnitStatusChanged?.Invoke(unit);
    }

    /// <summary>
    /// Turn-end counterpart that only ticks durations.
    /// </summary>
    public static IEnumerator ProcessPosPhaseStatusEffects(Unit unit)
    {
        for (int i = unit.statusEffects.Count - 1; i >= 0; i--)
        {
            yield return ProcessTurnEndEffects(unit, unit.statusEffects[i]);
        }

        unit.OnUnitStatusChanged?.Invoke(unit);
    }

    /// <summary>
    /// Applies turn start effects if needed
    /// </summary>
    /// <param name="effect"></param>
    /// <returns></returns>
    static IEnumerator ProcessTurnStartEffects(Unit unit, StatusEffect effect)
    {
        switch (effect.type)
        {
            case StatusEffectType.Chill:
                // Chill removes one action point at turn start, when the unit has exactly 2.
                if (unit.ActionPoints == 2)
                {
                    unit.ActionPoints = 1;
                }
                unit.FlashColor(DCColors.unitBlue);
                yield return YieldReturns.oneSecond;
                break;

            case StatusEffectType.Stun:
                unit.FlashColor(DCColors.unitWhite);
                yield return YieldReturns.oneSecond;
                break;

            case StatusEffectType.Guard:
                // Guards last until the owner's next turn start, whatever their duration.
                RemoveEffect(unit, StatusEffectType.Guard);
                break;

            case StatusEffectType.GreaterGuard:
                RemoveEffect(unit, StatusEffectType.GreaterGuard);
                break;

            case StatusEffectType.Regen:
                // Heals 10 percent of MaxHealth, so 30 max health heals 3.
                unit.Heal(Mathf.RoundToInt(unit.MaxHealth * 0.1f));
                unit.FlashColor(DCColors.unitGreen);
                yield return YieldReturns.oneSecond;
                break;

            case StatusEffectType.Bleed:
                unit.MinorDamage(bleedDamage);
                unit.FlashColor(DCColors.unitRed);
                yield return YieldReturns.oneSecond;
                break;

            // Burn fades as its duration falls: with MaxHealth 40 it deals 6, then 4, then 2,
            // since the tick-down below runs after the damage; other durations deal nothing.
            case StatusEffectType.Burn:
                if (effect.duration == 3)
                {
                    unit.MinorDamage(Mathf.RoundToInt(unit.MaxHealth * 0.15f));
                }
                else if (effect.duration == 2)
                {
                    unit.MinorDamage(Mathf.RoundToInt(unit.MaxHealth * 0.10f));
                }
                else if (effect.duration == 1)
                {
                    unit.MinorDamage(Mathf.RoundToInt(unit.MaxHealth * 0.05f));
                }

                unit.FlashColor(DCColors.unitOrange);
                yield return YieldReturns.oneSecond;
                break;

            case StatusEffectType.Poison:
                unit.MinorDamage(Mathf.RoundToInt(unit.MaxHealth * 0.1f));

                unit.FlashColor(DCColors.unitPurple);
                yield return YieldReturns.oneSecond;
                break;
        }

        // Tick down duration and remove if 0
        if (!effect.permanent && turnStartTickDownEffects.Contains(effect.type))
        {
            effect.duration -= 1;
            // Removal also undoes stat changes through RemoveEffectChanges, with a half-second
            // pause so the change can be seen.
            if (effect.duration <= 0)
            {
                RemoveEffect(unit, effect.type);

                yield return YieldReturns.halfSecond;
            }
        }
    }

    /// <summary>
    /// Applies turn end effects if needed
    /// </summary>
    /// <param name="effect"></param>
    /// <returns></returns>
    static IEnumerator ProcessTurnEndEffects(Unit unit, StatusEffect effect)
    {
        // Tick down duration and remove if 0
        if (!effect.permanent && turnEndTickDownEffects.Contains(effect.type))
        {
            effect.duration -= 1;
            if (effect.duration <= 0)
            {
                RemoveEffect(unit, effect.type);

                yield return YieldReturns.halfSecond;
            }
        }
    }

    #endregion

    #region Forced Movement

    /// <summary>
    /// Pushes or pulls a receiver away from or toward sourceTile for effects outside skills, with
    /// collision damage based on actionRawDamage and no SkillResult.
    /// </summary>
    public static void TryToExecuteForcedMovement(Unit instigator, Unit receiver, int actionRawDamage, Tile sourceTile, ForcedMovement forcedMovement)
    {
        if (!CanUnitBeMoved(receiver))
        {
            return;
        }

        if (forcedMovement.type == MovementType.Swap)
        {
            Debug.LogWarning("Should NOT be trying to execute a swap action through items or team attacks.");
            return;
        }

        // Direction is taken from the source tile, not the instigator; only Pull is inverted.
        LookDirection dirCast = sourceTile.GetDirection(receiver.CurrentTile);

        if (forcedMovement.type == MovementType.Pull)
        {
            dirCast = dirCast.Inverted();
        }

        List<Tile> tilesInDirection = RangeFinder.GetTilesInDirection(receiver.CurrentTile, dirCast, 1, forcedMovement.value, 0, 0, false, true);

        Tile stoppingEffectTile = tilesInDirection.GetStoppingEffectTile();
        if (stoppingEffectTile && stoppingEffectTile.unit == null)
        {
            if (receiver.IsAlive)
            {
                int tileEffectHash = stoppingEffectTile.effect.hash;
                receiver.SetOnTile(stoppingEffectTile);
                TryToCompletePushOnTileObjective(receiver, tileEffectHash);
            }
        }
        else
        {
            Tile lastTileInDirection = tilesInDirection.GetLast();
            if (lastTileInDirection)
            {
                Unit impactedUnit = lastTileInDirection.unit;
                if (impactedUnit)
                {
                    if (impactedUnit.team != instigator.team)
                    {
                        if(impactedUnit is SpikedHazard spikedUnit)
                        {
                            if (spikedUnit.GetSpikeDirections().Contains(dirCast.Inverted()))
                            {
                                DamageManager.SimpleDamageUnit(spikedUnit.spikeDamage, receiver);

                                spikedUnit.PlaySparkParticle();
                            }
                        }
                        else
                        {
                            // The collided unit takes half the raw damage, with integer division
                            // and no armor.
                            if(actionRawDamage > 0)
                                DamageManager.SimpleDamageUnit(actionRawDamage / 2, impactedUnit);
                        }
                        
                        TryToCompletePushAgainstUnitObjectives(instigator, receiver, impactedUnit);
                    }

                    Tile tileBeforeUnit = tilesInDirection.GetLastEmpty();
                    if (tileBeforeUnit && receiver.IsAlive)
                    {
                        receiver.SetOnTile(tileBeforeUnit);
                    }
                }
                else if(receiver.IsAlive)
                {
                    receiver.SetOnTile(lastTileInDirection);
                }
            }
        }
    }

    /// <summary>
    /// Moves a unit straight by pushAmount tiles in one step; only the destination tile is checked,
    /// not the tiles between.
    /// </summary>
    public static bool TryToPushUnit(Unit unit, int pushAmount, LookDirection pushDirection)
    {
        if (!CanUnitBeMoved(unit) || !unit.CurrentTile)
        {
            return false;
        }

        var grid = Grid.Instance;
        List<Unit> unitsToPush = new List<Unit> { unit };

        // Every branch returns during the first pass, so only the given unit is ever moved.
        while (unitsToPush.Count > 0)
        {
            Unit pushedUnit = unitsToPush[unitsToPush.Count - 1];
            Vector2 newCoords = pushedUnit.CurrentTile.Coordinates + pushDirection.AsGridDirection() * pushAmount;

            if (!grid.AreCoordinatesInBounds(newCoords))
                return false;

            if (grid.tiles.TryGetValue(newCoords, out var tile))
            {
                if (!tile.walkable)
                    return false;

                Unit blockingUnit = tile.unit;
                if (blockingUnit)
                {
                    // An obstacle at the destination is hit for 999 damage and the unit moves onto
                    // that tile; any other occupant blocks the push.
                    if (blockingUnit is Obstacle)
                    {
                        blockingUnit.Damage(999);
                        pushedUnit.SetOnTile(tile);
                        unitsToPush.RemoveAt(unitsToPush.Count - 1);
                        return true;
                    }

                    return false;
                }

                pushedUnit.SetOnTile(tile);
                unitsToPush.RemoveAt(unitsToPush.Count - 1);
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }
    #endregion
    #region Tile Effects
    /// <summary>
    /// Creates a tile effect from a template, gives it the caster's team and registers it with the
    /// battle so its duration can be tracked.
    /// </summary>
    public static void SpawnTileEffect(Tile tile, TileEffectSpawn effectSpawn, Team team)
    {
        if (tile.effect)
            return;

        // Each tile gets its own instance, so duration and team are set per tile.
        TileEffect effectInstance = UnityEngine.Object.Instantiate(effectSpawn.tileEffect);
        effectInstance.duration = effectSpawn.duration;
        effectInstance.team = team;

        tile.SetEffect(effectInstance);
        BattleManager.Instance.tileEffects.Add(effectInstance);

        // An occupant is placed again on the same tile once the effect is set.
        if (tile.HasUnit)
        {
            tile.unit.SetOnTile(tile);
        }
    }
    #endregion
}
