/*
 * Plays music and sound effects and keeps the player's audio settings in PlayerPrefs. On startup,
 * InstanceAwake writes default settings if none are saved yet, then loads them, fills a pool of 32
 * effect sources and subscribes to AudioMessages. Other code drives music only through those
 * messages. Music runs on one active source that PlayMusic and SwitchMusic replace, crossfading
 * old and new through the fade coroutines. One-shot and looping effects go through the static
 * PlayClip and PlayLoopingClip, which take an idle source from the pool. Both read Instance, so
 * the singleton must already exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerPrefs = pan.PlayerPrefs;

public class AudioManager : Singleton<AudioManager>
{
    [Range(0f, 1f)]
    [SerializeField]
    float masterVolume = 0.8f;

    [Range(0f, 1f)]
    [SerializeField]
    float uiVolume = 8f;

    [Range(0f, 1f)]
    [SerializeField]
    float musicVolume = 0.8f;

    /// <summary>
    /// Read back from PlayerPrefs in InstanceAwake and changed through the Set*Enabled handlers;
    /// soundEnabled mutes everything through the listener, and musicEnabled zeroes the music
    /// volume.
    /// </summary>
    bool sfxEnabled;
    bool soundEnabled;
    bool musicEnabled;

    /// <summary>
    /// The source that music volume changes act on; sources that are fading out are no longer
    /// referenced here.
    /// </summary>
    [SerializeField]
    AudioSource activeMusicSource;

    [SerializeField]
    AudioSource musicSourcePrefab, audioSourcePrefab;

    /// <summary>
    /// The capacity of 32 also sets how many pooled sources InstanceAwake creates.
    /// </summary>
    List<AudioSource> audioSources = new List<AudioSource>(32);

    public const string soundOnKey = "SoundOn";
    public const string musicOnKey = "MusicOn";
    public const string sfxOnKey = "SFXOn";

    public const string soundVolumeKey = "SoundVolume";
    public const string musicVolumeKey = "MusicVolume";
    public const string sfxVolumeKey = "SFXVolume";

    public float MasterVolume
    {
        get { return masterVolume; }
    }

    public float MusicVolume
    {
        get { return musicVolume; }
    }

    public float UIVolume
    {
        get { return uiVolume; }
    }

    public AudioClip MusicClip { get; internal set; }

    public override void InstanceAwake()
    {
        // Initialize defaults
        if (!PlayerPrefs.HasKey(soundOnKey))
        {
            SetSoundEnabled(true);
            SetMusicEnabled(true);

            SetGlobalVolume(0.8f);
            SetSFXVolume(0.8f);
            SetMusicVolume(0.5f);

            PlayerPrefs.SetInt(soundOnKey, soundEnabled ? 1 : 0);
            PlayerPrefs.SetInt(musicOnKey, musicEnabled ? 1 : 0);
            PlayerPrefs.SetInt(sfxOnKey, sfxEnabled ? 1 : 0);

            PlayerPrefs.SetFloat(soundVolumeKey, masterVolume);
            PlayerPrefs.SetFloat(musicVolumeKey, musicVolume);
            PlayerPrefs.SetFloat(sfxVolumeKey, uiVolume);
        }

        // Load saved values
        soundEnabled = PlayerPrefs.GetInt(soundOnKey, 0) == 1 ? true : false;
        musicEnabled = PlayerPrefs.GetInt(musicOnKey, 0) == 1 ? true : false;
        sfxEnabled = PlayerPrefs.GetInt(sfxOnKey, 0) == 1 ? true : false;

        masterVolume = PlayerPrefs.GetFloat(soundVolumeKey, 0f);
        musicVolume = PlayerPrefs.GetFloat(musicVolumeKey, 0f);
        uiVolume = PlayerPrefs.GetFloat(sfxVolumeKey, 0f);

        // Create intial sources
        int capacity = audioSources.Capacity;
        // Capacity is read before the loop because Add would otherwise keep counting toward a
        // changing Count; the sources are parented so they are destroyed along with the manager.
        for (int i = 0; i < capacity; i++)
        {
            audioSources.Add(Instantiate(audioSourcePrefab, transform));
        }

        // With sound disabled the listener is set to 0, which silences music and effects together
        // while the master volume stays stored.
        AudioListener.volume = soundEnabled ? masterVolume : 0f;

        AbstractMessenger<AudioMessages>.AddHandler<AudioClip, bool>(AudioMessages.PlayMusic, PlayMusic);
        AbstractMessenger<AudioMessages>.AddHandler<AudioClip, bool>(AudioMessages.SwitchMusic, SwitchMusic);
        AbstractMessenger<AudioMessages>.AddHandler<AudioClip, bool>(AudioMessages.PlaySameMusicFromBeginning, PlaySameMusicFromBeginning);
        AbstractMessenger<AudioMessages>.AddHandler(AudioMessages.PauseMusic, PauseMusic);
        AbstractMessenger<AudioMessages>.AddHandler(AudioMessages.ResumeMusic, ResumeMusic);
        AbstractMessenger<AudioMessages>.AddHandler(AudioMessages.StopMusic, StopMusic);

        AbstractMessenger<AudioMessages>.AddHandler<bool>(AudioMessages.SetSoundEnabled, SetSoundEnabled);
        AbstractMessenger<AudioMessages>.AddHandler<bool>(AudioMessages.SetMusicEnabled, SetMusicEnabled);
        AbstractMessenger<AudioMessages>.AddHandler<bool>(AudioMessages.SetSFXEnabled, SetSFXEnabled);

        AbstractMessenger<AudioMessages>.AddHandler<float>(AudioMessages.SetGlobalVolume, SetGlobalVolume);
        AbstractMessenger<AudioMessages>.AddHandler<float>(AudioMessages.SetMusicVolume, SetMusicVolume);
        AbstractMessenger<AudioMessages>.AddHandler<float>(AudioMessages.SetSFXVolume, SetSFXVolume);
    }

    void OnDestroy()
    {
        AbstractMessenger<AudioMessages>.RemoveHandler<AudioClip, bool>(AudioMessages.PlayMusic, PlayMusic);
        AbstractMessenger<AudioMessages>.RemoveHandler<AudioClip, bool>(AudioMessages.SwitchMusic, SwitchMusic);
        AbstractMessenger<AudioMessages>.RemoveHandler<AudioClip, bool>(AudioMessages.PlaySameMusicFromBeginning, PlaySameMusicFromBeginning);
        AbstractMessenger<AudioMessages>.RemoveHandler(AudioMessages.PauseMusic, PauseMusic);
        AbstractMessenger<AudioMessages>.RemoveHandler(AudioMessages.ResumeMusic, ResumeMusic);
        AbstractMessenger<AudioMessages>.RemoveHandler(AudioMessages.StopMusic, StopMusic);

        AbstractMessenger<AudioMessages>.RemoveHandler<bool>(AudioMessages.SetSoundEnabled, SetSoundEnabled);
        AbstractMessenger<AudioMessages>.RemoveHandler<bool>(AudioMessages.SetMusicEnabled, SetMusicEnabled);
        AbstractMessenger<AudioMessages>.RemoveHandler<bool>(AudioMessages.SetSFXEnabled, SetSFXEnabled);

        AbstractMessenger<AudioMessages>.RemoveHandler<float>(AudioMessages.SetGlobalVolume, SetGlobalVolume);
        AbstractMessenger<AudioMessages>.RemoveHandler<float>(AudioMessages.SetMusicVolume, SetMusicVolume);
        AbstractMessenger<AudioMessages>.RemoveHandler<float>(AudioMessages.SetSFXVolume, SetSFXVolume);
    }

    /// <summary>
    /// Takes effect at once for every source because it goes through AudioListener.volume.
    /// </summary>
    void SetGlobalVolume(float volume)
    {
        masterVolume = volume;
        AudioListener.volume = masterVolume;

        PlayerPrefs.SetFloat(soundVolumeKey, masterVolume);
    }

    /// <summary>
    /// Changes only the current music source; a crossfade that is still fading in reads MusicVolume
    /// on each frame, so it picks up the new value too.
    /// </summary>
    void SetMusicVolume(float volume)
    {
        musicVolume = volume;

        if (activeMusicSource)
        {
            activeMusicSource.volume = musicVolume;
        }

        PlayerPrefs.SetFloat(musicVolumeKey, musicVolume);
    }

    /// <summary>
    /// Effect sources copy uiVolume only when a clip starts, so clips already playing keep their
    /// old volume.
    /// </summary>
    void SetSFXVolume(float volume)
    {
        uiVolume = volume;
        PlayerPrefs.SetFloat(sfxVolumeKey, uiVolume);
    }

    void SetSoundEnabled(bool enabled)
    {
        soundEnabled = enabled;
        AudioListener.volume = soundEnabled ? masterVolume : 0f;

        PlayerPrefs.SetInt(soundOnKey, soundEnabled ? 1 : 0);
    }

    void SetMusicEnabled(bool enabled)
    {
        musicEnabled = enabled;

        if (activeMusicSource)
        {
            activeMusicSource.volume = musicEnabled ? musicVolume : 0f;
        }

        PlayerPrefs.SetInt(musicOnKey, musicEnabled ? 1 : 0);
    }

    void SetSFXEnabled(bool enabled)
    {
        sfxEnabled = enabled;

        PlayerPrefs.SetInt(sfxOnKey, sfxEnabled ? 1 : 0);
    }

    void PlayMusic(AudioClip clip, bool loop = true)
    {
        MusicClip = clip;

        // The same clip that is already playing returns without restarting or fading; a null clip
        // is only logged.
        if (clip == null || activeMusicSource && activeMusicSource.clip == clip)
        {
            if (clip == null)
            {
                Debug.Log("Tried to play a null clip, or the same clip that is already playing");
            }
            return;
        }

        // The old source fades out and destroys itself while the new one fades in from 0, giving a
        // crossfade.
        if (activeMusicSource)
        {
            StartCoroutine(FadeOutMusic(activeMusicSource));
        }

        activeMusicSource = Instantiate(musicSourcePrefab, transform);
        activeMusicSource.clip = clip;
        activeMusicSource.loop = loop;

        activeMusicSource.Play();
        StartCoroutine(FadeInMusic(activeMusicSource));
    }

    /// <summary>
    /// For the clip that is already playing, Play restarts it from the start and PlayMusic then
    /// returns early because the clip matches; any other clip gets a normal crossfade.
    /// </summary>
    void PlaySameMusicFromBeginning(AudioClip clip, bool loop)
    {
        if (activeMusicSource && activeMusicSource.clip == clip)
        {
            activeMusicSource.Play();
        }

        PlayMusic(clip, loop);
    }

    /// <summary>
    /// MusicClip is cleared only when there was a source to fade out. activeMusicSource keeps
    /// pointing at the fading source until FadeOutMusic destroys it.
    /// </summary>
    void StopMusic()
    {
        if (activeMusicSource)
        {
            MusicClip = null;
            StartCoroutine(FadeOutMusic(activeMusicSource));
        }
    }

    void PauseMusic()
    {
        if (activeMusicSource)
        {
            activeMusicSource.Pause();
        }
    }

    void ResumeMusic()
    {
        if (activeMusicSource)
        {
            activeMusicSource.UnPause();
        }
    }

    /// <summary>
    /// Unlike PlayMusic, this carries over the playback position so two variants of a track can
    /// swap mid-song. Example: old source at 42 s and new clip 60 s long means the new one starts
    /// at 42 s; if the new clip is only 30 s long, it starts from the beginning.
    /// </summary>
    void SwitchMusic(AudioClip clip, bool loop)
    {
        if (clip == null || activeMusicSource && activeMusicSource.clip == clip)
        {
            return;
        }

        AudioSource newSource = Instantiate(musicSourcePrefab, transform);
        newSource.clip = clip;
        newSource.Play();

        if (activeMusicSource)
        {
            if (activeMusicSource.time < clip.length)
            {
                newSource.time = activeMusicSource.time;
            }
            StartCoroutine(FadeOutMusic(activeMusicSource));
        }

        StartCoroutine(FadeInMusic(newSource));

        activeMusicSource = newSource;
    }

    public static AudioSource PlayClip(AudioClip clip, bool pauseable = true, float volume = 1f)
    {
        if (!clip)
        {
            return null;
        }

        AudioSource source = GetAvailableSource();
        source.clip = clip;
        source.loop = false;
        source.volume = Instance.uiVolume * volume;

        // A source that is not pauseable ignores AudioListener.pause. It is also unpaused in case
        // it was left paused from an earlier use of the pool.
        source.ignoreListenerPause = !pauseable;

        if (source.ignoreListenerPause)
        {
            source.UnPause();
        }

        source.Play();
        return source;
    }

    public static AudioSource PlayLoopingClip(AudioClip clip)
    {
        if (!clip)
        {
            Debug.Log("Tried to loop play a null clip.");
            return null;
        }

        // ignoreListenerPause is not set here, so the source keeps whatever value the last
        // PlayClip call left on it.
        AudioSource source = GetAvailableSource();
        source.clip = clip;
        source.loop = true;
        source.volume = Instance.uiVolume;

        if (source.ignoreListenerPause)
        {
            source.UnPause();
        }

        source.Play();
        return source;
    }

    /// <summary>
    /// Destroys the source's GameObject when the fade ends, so callers must not reuse the source
    /// afterwards.
    /// </summary>
    public static void FadeOutSource(AudioSource source, float fadeTime = 0.5f)
    {
        Instance.StartCoroutine(Instance.FadeOutMusic(source, fadeTime));
    }

    /// <summary>
    /// t advances by deltaTime / fadeTime. With fadeTime 1 at 60 fps it grows by about 0.0167 per
    /// frame and reaches full volume after roughly 60 frames. Lerp clamps t, so the last step lands
    /// exactly on the target.
    /// </summary>
    IEnumerator FadeInMusic(AudioSource source, float fadeTime = 1f)
    {
        float t = 0;

        while (t < 1f)
        {
            t += Time.deltaTime / fadeTime;

            source.volume = Mathf.Lerp(0f, musicEnabled ? MusicVolume : 0f, t);

            yield return null;
        }
    }

    /// <summary>
    /// The starting volume is captured once so the fade is linear from it. With fadeTime 0.5 at 60
    /// fps the fade takes about 30 frames. The loop and final Destroy check the source because it
    /// may already have been destroyed elsewhere.
    /// </summary>
    IEnumerator FadeOutMusic(AudioSource source, float fadeTime = 0.5f)
    {
        float initialVolume = source.volume;
        float t = 0;

        while (t < 1f && source)
        {
            t += Time.deltaTime / fadeTime;

            source.volume = Mathf.Lerp(initialVolume, 0f, t);

            yield return null;
        }

        if (source)
        {
            Destroy(source.gameObject);
        }
    }

    /// <summary>
    /// A source counts as idle when it is not playing. When all pooled sources are busy, an extra
    /// unparented source is created and not added to the pool, so the next call cannot find it.
    /// </summary>
    static AudioSource GetAvailableSource()
    {
        AudioSource availableSource = Instance.audioSources.Find((source) => { return !source.isPlaying; });

        if (availableSource)
        {
            return availableSource;
        }

        return Instantiate(Instance.audioSourcePrefab);
    }
}
