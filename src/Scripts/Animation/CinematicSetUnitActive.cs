/*
 * Shows or hides an actor's game object by hash, finishing in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Unit/Set Active")]
public class CinematicSetUnitActive : CinematicAction
{
    [SerializeField] public int unitHash = 0;
    [SerializeField] public bool active = false;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        // GetActor logs an error and returns null for an unknown hash.
        GameObject unit = CinematicManager.Instance.GetActor(unitHash);

        unit.SetActive(active);

        yield break;
    }
}
