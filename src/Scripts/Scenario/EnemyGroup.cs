using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of enemies with the same idle mission.
/// </summary>
public class EnemyGroup
{
    public List<Tile> tiles = new List<Tile>();
    public List<Unit> units = new List<Unit>();
    public bool active;

    /// <summary>
    /// Keeps unit.Brain.group and units in step. Adding the same unit twice lists it twice.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        unit.Brain.group = this;
        units.Add(unit);
    }

    public void RemoveUnit(Unit unit)
    {
        unit.Brain.group = null;
        units.Remove(unit);
    }
}
