/*
 * Plays a clip through AudioManager and either finishes at once or waits for the clip's length in
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class CinematicPlayAudio : CinematicAction
{
    [SerializeField] public AudioClip clip = null;
    /// <summary>
    /// When false the action ends in the frame it starts, so the next action on the track begins
    /// while the clip still plays.
    /// </summary>
    [SerializeField] public bool waitForClipToFinish = false;

    public override IEnumerator Perform(MonoBehaviour behaviour)
    {
        AudioManager.PlayClip(clip, true, 1f);

        if (waitForClipToFinish)
        {
            yield return new WaitForSeconds(clip.length);
        }
        else
        {
            yield break;
        }

    }
}
