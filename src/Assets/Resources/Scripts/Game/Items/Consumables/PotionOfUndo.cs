/*
 * Consumable with no preview rows whose Use ends at once without changing anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Objects/Items/Potion of Undo")]
public class PotionOfUndo : Consumable
{
    public override void FillPreviewTooltip(BattleTooltip tooltip, Unit receiver)
    {
    }

    public override IEnumerator Use(Unit unit, Tile targetTile, List<Tile> tiles)
    {
        yield break;
    }
}
