/*
 * Places an actor directly onto the grid tile at position and turns it to lookDirection, finishing
 * in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CinematicSetOnTile : CinematicAction
{
    [SerializeField] public int unitHash = 0;
    /// <summary>
    /// Grid coordinates passed to Grid.GetTile, not a world position.
    /// </summary>
    [SerializeField] public Vector2 position = Vector2.zero;

    [SerializeField] public LookDirection lookDirection;


    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        Unit unit = CinematicManager.Instance.GetActorComponent<Unit>(unitHash);
        unit.SetOnTile(Grid.GetTile(position));
        unit.LookInDirection(lookDirection);

        yield break;
    }
}
