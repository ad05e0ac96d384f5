/*
 * Records a skill whose effect lands later and registers it on every affected tile's delayedSkills
 * list. Execute unregisters it from those tiles, then yields to the skill's DelayedExecute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds information about a skill that will be executed after a turn delay.
/// </summary>
[Serializable]
public class DelayedSkill
{
    public Unit caster;
    public Skill skill;
    public Tile targetTile;
    public List<Tile> affectedTiles;

    public DelayedSkill(Unit caster, Skill skill, Tile targetTile, List<Tile> affectedTiles)
    {
        this.caster = caster;
        this.skill = skill;
        this.targetTile = targetTile;
        // Copying the list means later changes to the caller's list do not alter what is hit or
        // unregistered.
        this.affectedTiles = new List<Tile>(affectedTiles);
        affectedTiles.ForEach(t => t.delayedSkills.Add(this));
    }

    public IEnumerator Execute(MonoBehaviour behaviour)
    {
        // Unregistering before the skill runs means the tiles no longer report this pending skill
        // during its execution.
        affectedTiles.ForEach(t => t.delayedSkills.Remove(this));
        yield return skill.DelayedExecute(caster, targetTile, affectedTiles);
    }
}
