// Stand-in for UnityEngine.Time on the stand-in's frame clock (Unity engine; not rebuilt).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Time
    {
        static float scale = 1f;

        internal static int frameCount { get { return Engine.FrameCount; } }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This returns deltaTime unsmoothed, unlike Unity.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get { return (float)Engine.TimeNow; } }
        public static float unscaledTime { get { return (float)Engine.UnscaledTimeNow; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }
    }
}
