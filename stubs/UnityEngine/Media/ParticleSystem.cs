// Stand-in for UnityEngine.ParticleSystem and its modules (Unity engine; not rebuilt). No particles are drawn:
// a system emits for its duration on the frame clock (scaled time) and stays alive while its last particles
// live (startLifetime). Play/Clear/IsAlive reach the child systems, as Unity's withChildren default does.

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            internal Color m_Color;
            internal Gradient m_Gradient;
            internal bool m_IsGradient;

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient { m_Color = color };
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient { m_Gradient = gradient, m_IsGradient = true };
            }
        }

        public struct MainModule
        {
            internal ParticleSystem m_System;

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_System;

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem m_System;

            public MinMaxGradient color
            {
                get { return m_System.m_ColorOverLifetime; }
                set { m_System.m_ColorOverLifetime = value; }
            }
        }

        // Unity's serialized settings (defaults as a new system, but not looping so that it ends).
        [SerializeField] internal float duration = 1f;
        [SerializeField] internal bool looping;
        [SerializeField] internal bool playOnAwake = true;
        [SerializeField] internal float startLifetime = 1f;
        internal MinMaxGradient m_StartColor = new MinMaxGradient { m_Color = new Color(1f, 1f, 1f, 1f) };
        internal MinMaxGradient m_ColorOverLifetime = new MinMaxGradient { m_Color = new Color(1f, 1f, 1f, 1f) };
        internal bool m_EmissionEnabled = true;

        bool m_Emitting;
        bool m_HasParticles;
        float m_Elapsed;
        float m_LastEmit;

        public MainModule main => new MainModule { m_System = this };

        public EmissionModule emission => new EmissionModule { m_System = this };

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { m_System = this };

        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.Begin();
            }
        }

        public void Clear()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.m_HasParticles = false;
            }
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        public bool IsAlive(bool withChildren)
        {
            if (!withChildren)
            {
                return m_Emitting || m_HasParticles;
            }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (ps.m_Emitting || ps.m_HasParticles)
                {
                    return true;
                }
            }
            return false;
        }

        void Begin()
        {
            m_Emitting = true;
            m_Elapsed = 0f;
            m_LastEmit = 0f;
            m_HasParticles |= m_EmissionEnabled;
        }

        void OnEnable()
        {
            if (playOnAwake)
            {
                Begin();
            }
        }

        void OnDisable()
        {
            m_Emitting = m_HasParticles = false;
        }

        /// <summary>
        /// All particles are treated as one batch that dies startLifetime seconds after the last
        /// frame that emitted, whereas Unity tracks each particle's own lifetime and emits at the
        /// module's rate rather than once per frame.
        /// </summary>
        void Update()
        {
            if (!m_Emitting && !m_HasParticles)
            {
                return;
            }
            m_Elapsed += Time.deltaTime;
            if (m_Emitting)
            {
                if (m_EmissionEnabled)
                {
                    m_HasParticles = true;
                    m_LastEmit = m_Elapsed;
                }
                if (!looping && m_Elapsed >= duration)
                {
                    m_Emitting = false;
                }
            }
            if (m_HasParticles && m_Elapsed >= m_LastEmit + startLifetime)
            {
                m_HasParticles = false;
            }
        }
    }
}
