/*
 * Runs several unit moves at once and finishes only when all of them have ended. Each child move's
 * coroutine is wrapped so that it decrements the shared running counter, and Perform checks that
 * counter once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Unit/Group Move")]
public class CinematicMoveUnitGroup : CinematicAction
{
    [SerializeField] public List<CinematicMoveUnit> moveUnitActions = new List<CinematicMoveUnit>();

    /// <summary>
    /// Set to the number of child moves at the start of Perform and decremented by each wrapper, so
    /// with an empty list Perform ends at once.
    /// </summary>
    private int running = 0;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        running = moveUnitActions.Count;

        for (int i = 0; i < moveUnitActions.Count; i++)
        {
            CinematicMoveUnit ma = moveUnitActions[i];
            // Started on the host behaviour rather than yielded, so all moves advance in the same
            // frames.
            behaviour.StartCoroutine(ExecuteAndWait(ma.Perform(behaviour)));
        }

        while (running > 0) //wait until all units finished
        {
            yield return null;
        }
    }

    private IEnumerator ExecuteAndWait(IEnumerator routine)
    {
        yield return routine;

        running--;
    }

    private void OnDestroy()
    {
        foreach (CinematicMoveUnit moveUnitAction in moveUnitActions)
        {
            // Child moves are destroyed along with the group, and true allows asset destruction.
            DestroyImmediate(moveUnitAction, true);
        }
    }

}
