/*
 * Abstract base for usable items. It holds throw range, area size and targeting flags, plus hooks
 * for a preview tooltip, a coroutine that applies the item to a target tile and the affected
 * tiles, and menu use, which by default is unavailable and does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class Consumable : Item
{
    public int minThrowRange;
    public int maxThrowRange = 3;
    public int areaOfEffect = 1;

    public bool targetsAllies = true;

    public bool requiresTarget = true;

    public AudioClip audioClip = null;
    public GameObject effectParticle = null;

    public abstract void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver);

    /// <summary>
    /// A coroutine, so callers can wait for the item's effect to finish.
    /// </summary>
    public abstract IEnumerator Use(Unit unit, Tile targetTile, List<Tile> tiles);

    public virtual bool CanBeMenuUsed(Unit unit) => false;

    public virtual void MenuUse(Unit unit)
    {
        
    }

    /// <summary>
    /// Only defers to Item.OnValidate, which sets the type to Consumable for every subclass.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();
    }
}
