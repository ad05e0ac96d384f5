/*
 * Holds its track for waitTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Name("Wait")]
public class CinematicWait : CinematicAction
{
    /// <summary>
    /// WaitForSeconds uses scaled time, so changing Time.timeScale stretches or shortens the pause.
    /// </summary>
    [SerializeField] public float waitTime = 1f;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        yield return new WaitForSeconds(waitTime);
    }
}
