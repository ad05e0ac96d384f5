/*
 * Picks a random clip from the array that matches the trigger type and plays it through
 * AudioManager. An empty array plays nothing, and trigger types with no case here are ignored.
 */
using UnityEngine;

public class PlayerUnitAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] idleBreakClips;
    [SerializeField]
    private AudioClip[] hitClips;
    [SerializeField]
    private AudioClip[] blockClips;
    [SerializeField]
    private AudioClip[] deathClips;
    [SerializeField]
    private AudioClip[] victoryClips;
    [SerializeField]
    private AudioClip[] itemClips;

    /// <summary>
    /// Example: Hit with three assigned clips plays one of the three chosen at random. The Length
    /// checks ensure GetRandom is never called on an empty array.
    /// </summary>
    public void PlayAudio(AudioTriggerType audioTriggerType)
    {
        switch (audioTriggerType)
        {
            case AudioTriggerType.IdleBreak:
                if (idleBreakClips.Length > 0)
                {
                    AudioManager.PlayClip(idleBreakClips.GetRandom());
                }
                break;

            case AudioTriggerType.Hit:
                if (hitClips.Length > 0)
                {
                    AudioManager.PlayClip(hitClips.GetRandom());
                }
                break;

            case AudioTriggerType.Block:
                if (blockClips.Length > 0)
                {
                    AudioManager.PlayClip(blockClips.GetRandom());
                }
                break;

            case AudioTriggerType.Death:
                if (deathClips.Length > 0)
                {
                    AudioManager.PlayClip(deathClips.GetRandom());
                }
                break;

            case AudioTriggerType.Victory:
                if (victoryClips.Length > 0)
                {
                    AudioManager.PlayClip(victoryClips.GetRandom());
                }
                break;

            case AudioTriggerType.Item:
                if (itemClips.Length > 0)
                {
                    AudioManager.PlayClip(itemClips.GetRandom());
                }
                break;
        }
    }
}
