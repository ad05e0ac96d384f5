// Stand-in for UnityEngine.Video.VideoPlayer and VideoClip (Unity engine; not rebuilt). No picture is decoded:
// preparing takes one frame, then the player runs its clip for the clip's length on the frame clock.

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        // Data: {"$type": "VideoClip", "name": "Opening", "length": 42.0}
        public double length = 1.0;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;

        VideoClip m_Clip;
        bool m_Preparing;
        bool m_Prepared;
        bool m_Playing;
        bool m_Paused;
        double m_Time;

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(value, m_Clip))
                {
                    m_Preparing = m_Prepared = m_Playing = m_Paused = false;
                    m_Time = 0.0;
                }
                m_Clip = value;
            }
        }

        public void Prepare()
        {
            if (m_Clip != null && !m_Prepared)
            {
                m_Preparing = true;
            }
        }

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            Prepare();
            m_Playing = true;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Clip == null)
            {
                return;
            }
            Prepare();
            m_Playing = true;
            m_Paused = true;
        }

        void Update()
        {
            if (m_Clip == null)
            {
                return;
            }
            if (m_Preparing)
            {
                m_Preparing = false;
                m_Prepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!m_Prepared || !m_Playing || m_Paused)
            {
                return;
            }
            m_Time += Time.unscaledDeltaTime;
            // This stub has no isLooping, so playback always stops at the end and rewinds to zero,
            // whereas in Unity a looping player restarts the clip and raises loopPointReached at
            // each end.
            if (m_Time >= m_Clip.length)
            {
                m_Playing = false;
                m_Time = 0.0;
                loopPointReached?.Invoke(this);
            }
        }

        void OnDisable()
        {
            m_Preparing = m_Prepared = m_Playing = m_Paused = false;
            m_Time = 0.0;
        }
    }
}
