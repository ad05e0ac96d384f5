// Stand-in for UnityEngine.AudioBehaviour, AudioSource, AudioClip and AudioListener (Unity engine; not rebuilt).
// No sound is made: a source "plays" its clip for the clip's length on the frame clock (unscaled time, as audio
// ignores Time.timeScale). A source that holds a clip when it is enabled plays it, as Unity's default playOnAwake does.

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Data: {"$type": "AudioClip", "name": "Click", "length": 0.4}
        public float length = 1f;
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioListener : AudioBehaviour
    {
        /// <summary>
        /// Only stored; in Unity it scales all audio output.
        /// </summary>
        public static float volume { get; set; } = 1f;

        static void ResetStandIn()
        {
            volume = 1f;
        }
    }

    public sealed class AudioSource : AudioBehaviour
    {
        AudioClip m_Clip;
        bool m_Playing;
        bool m_Paused;
        float m_Time;
        float m_Volume = 1f;

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(value, m_Clip))
                {
                    Stop();
                }
                m_Clip = value;
            }
        }

        /// <summary>
        /// Only stored; in Unity it keeps this source playing while AudioListener.pause is set.
        /// </summary>
        public bool ignoreListenerPause { get; set; }

        public bool loop { get; set; }

        public bool isPlaying => m_Playing && !m_Paused && m_Clip != null;

        public float time
        {
            get { return m_Time; }
            set { m_Time = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length); }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Paused = false;
            m_Time = 0f;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }

        public void Pause()
        {
            if (m_Playing)
            {
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            float length = m_Clip.length;
            m_Time += Time.unscaledDeltaTime;
            if (m_Time >= length)
            {
                if (loop && length > 0f)
                {
                    m_Time %= length;
                }
                else
                {
                    Stop();
                }
            }
        }

        void OnEnable()
        {
            Play();
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
