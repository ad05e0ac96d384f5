/*
 * Plays map reveal sounds through AudioManager: a fixed clip for locations and a random one from
 * an array for dots. OnValidate fixes the object name.
 */
using UnityEngine;

public class MapAudioComponent : MonoBehaviour
{
    [SerializeField] private AudioClip locationRevealClip;
    [SerializeField] private AudioClip[] dotRevealClips;

    public void PlayLocation()
    {
        AudioManager.PlayClip(locationRevealClip);
    }

    public void PlayDot()
    {
        AudioManager.PlayClip(dotRevealClips.GetRandom());
    }

    private void OnValidate()
    {
        name = "MapAudioComponent";
    }
}
