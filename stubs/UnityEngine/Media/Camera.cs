// Stand-in for UnityEngine.Camera (Unity engine; not rebuilt). Nothing is rendered; the projections are
// computed from the camera's transform and Screen.width/height, orthographic or perspective (60° vertical
// field of view, near plane 0.3, Unity's defaults).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float FieldOfView = 60f;
        const float NearClipPlane = 0.3f;

        float m_Aspect = -1f;

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : ScreenHeight > 0f ? ScreenWidth / ScreenHeight : 1f; }
            set { m_Aspect = value; }
        }

        static float ScreenWidth => Screen.width;

        static float ScreenHeight => Screen.height;

        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(FieldOfView * 0.5 * Math.PI / 180.0);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Positions are mapped over the whole Screen, while Unity maps them over the camera's
            // pixelRect, so the two agree only while the camera's viewport covers the full screen.
            float nx = ScreenWidth > 0f ? position.x / ScreenWidth * 2f - 1f : 0f;
            float ny = ScreenHeight > 0f ? position.y / ScreenHeight * 2f - 1f : 0f;
            float halfH = HalfHeight(position.z);
            var local = new Vector3(nx * halfH * aspect, ny * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float halfH = HalfHeight(local.z);
            float halfW = halfH * aspect;
            float sx = halfW != 0f ? (local.x / halfW + 1f) * 0.5f * ScreenWidth : 0.5f * ScreenWidth;
            float sy = halfH != 0f ? (local.y / halfH + 1f) * 0.5f * ScreenHeight : 0.5f * ScreenHeight;
            return new Vector3(sx, sy, local.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, NearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }
    }
}
