// Stand-in for UnityEngine.Gradient, GradientColorKey, GradientAlphaKey and GradientMode (Unity engine; not rebuilt).
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // A new Gradient is white and opaque from 0 to 1, like Unity's.
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        /// <summary>
        /// colorKeys and alphaKeys are plain arrays here, with no limit on how many keys they hold.
        /// Unity's properties copy the arrays and allow at most eight keys of each kind.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        /// <summary>
        /// Evaluate is internal here, so code outside this assembly cannot call it; in Unity it is
        /// public.
        /// </summary>
        internal Color Evaluate(float time)
        {
            Color c = Color.white;
            GradientColorKey[] ck = colorKeys;
            if (ck != null && ck.Length > 0)
            {
                int i = Segment(ck.Length, j => ck[j].time, time);
                if (i <= 0 || i >= ck.Length || mode == GradientMode.Fixed) c = ck[Math.Min(Math.Max(i, 0), ck.Length - 1)].color;
                else c = Color.Lerp(ck[i - 1].color, ck[i].color, (time - ck[i - 1].time) / Math.Max(ck[i].time - ck[i - 1].time, 1E-6f));
            }
            GradientAlphaKey[] ak = alphaKeys;
            c.a = 1f;
            if (ak != null && ak.Length > 0)
            {
                int i = Segment(ak.Length, j => ak[j].time, time);
                if (i <= 0 || i >= ak.Length || mode == GradientMode.Fixed) c.a = ak[Math.Min(Math.Max(i, 0), ak.Length - 1)].alpha;
                else c.a = Mathf.Lerp(ak[i - 1].alpha, ak[i].alpha, (time - ak[i - 1].time) / Math.Max(ak[i].time - ak[i - 1].time, 1E-6f));
            }
            return c;
        }

        // Index of the first key at or after time (keys are in time order); Length when time is past the last key.
        static int Segment(int count, Func<int, float> keyTime, float time)
        {
            int i = 0;
            while (i < count && keyTime(i) < time) i++;
            return i;
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (mode != other.mode || colorKeys.Length != other.colorKeys.Length || alphaKeys.Length != other.alphaKeys.Length) return false;
            for (int i = 0; i < colorKeys.Length; i++)
            {
                if (!colorKeys[i].Equals(other.colorKeys[i])) return false;
            }
            for (int i = 0; i < alphaKeys.Length; i++)
            {
                if (!alphaKeys[i].Equals(other.alphaKeys[i])) return false;
            }
            return true;
        }

        public override bool Equals(object other) { return Equals(other as Gradient); }
        public override int GetHashCode() { return colorKeys.Length ^ (alphaKeys.Length << 4); }
    }
}
