/*
 * Moves one cinematic actor along a list of grid coordinates, optionally appearing at the start or
 * vanishing at the end. The unit leaves its current tile before its motor walks the path.
 * Afterwards it is either disabled and removed from the battle, or placed on the tile at the last
 * coordinate and turned to stopLookDirection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Unit/Move")]
public class CinematicMoveUnit : CinematicAction
{
    /// <summary>
    /// Walked in order; the last entry is the destination tile when the unit stays visible.
    /// </summary>
    [SerializeField] public List<Vector2> coordinates = new List<Vector2>();
    [SerializeField] public int unitHash = 0;
    [SerializeField] public bool fadeIn = false;
    [SerializeField] public bool fadeOut = false;
    [SerializeField] public AudioClip audioClip = null;

    [SerializeField] public MovementStyle startStyle;
    [SerializeField] public MovementStyle endStyle;
    [SerializeField] public LookDirection stopLookDirection;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        // GetActorComponent returns null for a hash with no registered actor, and the action then
        // ends with no effect.
        Unit unit = CinematicManager.Instance.GetActorComponent<Unit>(unitHash);

        if (unit == null || unit == null)
            yield break;

        if(fadeIn)
        {
            // Activated before moving so a hidden unit can walk into view.
            unit.gameObject.SetActive(true);
        }

        if (unit.CurrentTile)
        {
            // Frees the starting tile before the walk so it is not held while the unit moves away.
            unit.ClearTile();
        }

        yield return unit.Motor.CinematicMoveThroughPath(coordinates, fadeIn, fadeOut, startStyle, endStyle);

        if (fadeOut)
        {
            unit.Disable();
            unit.gameObject.SetActive(false);

            BattleManager.Instance.RemoveUnit(unit);
        }
        else //Is still active, so need to be moved to new Tile
        {
            Tile finalTile = null;

            // If the last coordinate has no tile, the unit is neither placed nor added to the
            // battle, but it still turns to stopLookDirection.
            if (Grid.GetTile(coordinates.Last(), out finalTile))
            {
                unit.SetOnTile(finalTile);
                BattleManager.Instance.AddUnit(unit);
            }

            unit.LookInDirection(stopLookDirection);

        }
    }
}
