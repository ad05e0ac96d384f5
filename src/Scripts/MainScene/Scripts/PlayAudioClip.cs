/*
 * Plays one random clip from its list each time the object is enabled or PlaySound is called.
 */
using UnityEngine;

public class PlayAudioClip : MonoBehaviour
{
    [SerializeField] private AudioClip[] audioClips = new AudioClip[0];

    public AudioClip audioClip;

    void OnEnable()
    {
        PlaySound();
    }

    public void PlaySound()
    {
        AudioManager.PlayClip(audioClips.GetRandom<AudioClip>(), volume: 1);
    }

    #region Editor

    void OnValidate()
    {
        // In the editor, a single assigned clip fills an empty list so that it still gets played.
        if (audioClip && audioClips.Length == 0)
        {
            audioClips = new [] { audioClip };
        }
    }

    #endregion
}
