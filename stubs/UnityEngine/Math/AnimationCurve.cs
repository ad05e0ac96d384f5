// Stand-in for UnityEngine.AnimationCurve, UnityEngine.Keyframe and UnityEngine.WrapMode (Unity engine; not rebuilt).
using System;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        /// <summary>
        /// keys is a plain field here, so writing into the array changes the curve. Unity's keys
        /// property returns a copy, and edits take effect only when the array is assigned back.
        /// </summary>
        public Keyframe[] keys = new Keyframe[0];
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve() { }

        public float Evaluate(float time)
        {
            Keyframe[] k = keys;
            if (k == null || k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float start = k[0].time, end = k[k.Length - 1].time, length = end - start;
            if (time < start) time = Wrap(time, start, length, preWrapMode);
            else if (time > end) time = Wrap(time, start, length, postWrapMode);
            if (time <= start) return k[0].value;
            if (time >= end) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe k0 = k[i - 1], k1 = k[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // Tangents are always unweighted Hermite here; Unity's weighted keyframes have no
            // counterpart.
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
        }

        static float Wrap(float time, float start, float length, WrapMode mode)
        {
            if (length <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, length);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, length);
            return Mathf.Clamp(time, start, start + length);
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (preWrapMode != other.preWrapMode || postWrapMode != other.postWrapMode || keys.Length != other.keys.Length) return false;
            for (int i = 0; i < keys.Length; i++)
            {
                if (!keys[i].Equals(other.keys[i])) return false;
            }
            return true;
        }

        public override bool Equals(object other) { return Equals(other as AnimationCurve); }
        public override int GetHashCode() { return keys.Length; }
    }
}
