// Stand-in for UnityEngine.Ray and UnityEngine.RaycastHit (Unity engine; not rebuilt).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        /// <summary>
        /// The constructor, origin, direction and GetPoint are internal here, as are RaycastHit's
        /// fields; in Unity they are all public.
        /// </summary>
        internal Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        internal Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        internal Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        internal Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }

        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public struct RaycastHit
    {
        internal Vector3 point;
        internal Vector3 normal;
        internal float distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Collider collider { get; private set; }
        internal Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
