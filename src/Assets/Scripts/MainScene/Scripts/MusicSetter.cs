/*
 * On Start, broadcasts a message asking the audio system to play the assigned clip, optionally
 * from its beginning and looped, or to stop music when no clip is set.
 */
using UnityEngine;

public class MusicSetter : MonoBehaviour
{
    [SerializeField] private bool loop = true;
    [SerializeField] private bool playFromStart;
    [SerializeField] private AudioClip musicClip;
    
    void Start()
    {
        if (musicClip)
        {
            AbstractMessenger<AudioMessages>.Broadcast(playFromStart ? AudioMessages.PlaySameMusicFromBeginning : AudioMessages.PlayMusic, musicClip, loop);   
        }
        else
        {
            AbstractMessenger<AudioMessages>.Broadcast(AudioMessages.StopMusic);
        }
    }

    void OnValidate()
    {
        // Renames the object to the component's type name whenever its values are validated in the
        // editor.
        name = GetType().ToString();
    }
}
