/*
 * Plays a looping ambience track that fades in at start and fades out when a scene change is
 * announced, and can play random one-shot clips over it at random intervals. Awake mutes the loop
 * and starts the one-shot coroutine, Start raises the volume, and the WillChangeScene handler
 * stops both before fading out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(SFXBehaviour))]
public class AmbienceSetter : MonoBehaviour
{
    [SerializeField]
    private float minTimeBetween = 10;
    [SerializeField]
    private float maxTimeBetween = 30;

    [SerializeField]
    [FormerlySerializedAs("volumeMultiplier")]
    private float ambienceMultiplier = 1;
    [SerializeField]
    private float clipsMultiplier = 1;

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip[] randomClips = null;

    private void Awake()
    {
        // Turn volume down for fade in, no other audio starts in awake
        audioSource.volume = 0;
        audioSource.loop = true;
        // Requires a clip on the source; the loop starts at a random point within it.
        audioSource.time = Random.Range(0, audioSource.clip.length);

        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.WillChangeScene, OnWillChangeScene);

        if (randomClips.Length > 0)
            StartCoroutine(PlayRandomClip());
    }

    IEnumerator Start()
    {
        AudioManager audioManager = AudioManager.Instance;

        // Without an AudioManager the loop stays at the volume 0 set in Awake.
        if (audioManager == null)
            yield break;
        // Fade in audio to ui music volume setting
        while (audioSource.volume != audioManager.UIVolume)
        {
            // Moves 0.25 volume per second toward the UI volume scaled by ambienceMultiplier, so
            // rising from 0 to 1 takes four seconds.
            audioSource.volume = Mathf.MoveTowards(audioSource.volume, audioManager.UIVolume * ambienceMultiplier, Time.deltaTime * .25f);
            yield return null;
        }
    }

    IEnumerator PlayRandomClip()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(minTimeBetween, maxTimeBetween));

            if (randomClips.Length == 0)
                yield break;

            AudioSource source = AudioManager.PlayClip(randomClips.GetRandom(), true, clipsMultiplier);

            // The next random delay starts only after this clip's full length.
            yield return new WaitForSeconds(source.clip.length);
        }
    }

    public void OnWillChangeScene()
    {
        // Stopping everything first keeps the fade-in from fighting the fade-out and ends the
        // one-shots.
        StopAllCoroutines();
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        while (audioSource.volume > 0)
        {
            // Drops 2 volume per second, so a loop at full volume is silent after half a second.
            audioSource.volume = Mathf.MoveTowards(audioSource.volume, 0, Time.deltaTime * 2);
            yield return null;
        }
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.WillChangeScene, OnWillChangeScene);
    }

    private void OnValidate()
    {
        audioSource = GetComponent<AudioSource>();
    }
}
