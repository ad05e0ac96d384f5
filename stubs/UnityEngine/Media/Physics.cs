// Stand-in for UnityEngine.Collider, BoxCollider, Collider2D, BoxCollider2D, Rigidbody and Physics
// (Unity engine; not rebuilt). No simulation: colliders give bounds from their transform and size, and
// Physics.Raycast intersects the ray with the active, enabled BoxColliders of the loaded scenes.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal override bool Enabled => enabled;
    }

    public class BoxCollider : Collider
    {
        // The boxes of the live scenes, woken and not destroyed, for the raycasts.
        internal static readonly System.Collections.Generic.List<BoxCollider> s_Boxes = new System.Collections.Generic.List<BoxCollider>();
        static void ResetStandIn() { s_Boxes.Clear(); }
        void Awake() { s_Boxes.Add(this); }
        void OnDestroy() { s_Boxes.Remove(this); }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        // Ray against the box in its local space (the transform's scale and rotation included); t in world units.
        internal bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(origin);
            Vector3 d = t.InverseTransformPoint(origin + direction) - o;
            Vector3 half = size * 0.5f;
            Vector3 min = center - half, max = center + half;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            if (!Slab(o.x, d.x, min.x, max.x, 0, ref tMin, ref tMax, ref axis, ref sign)
                || !Slab(o.y, d.y, min.y, max.y, 1, ref tMin, ref tMax, ref axis, ref sign)
                || !Slab(o.z, d.z, min.z, max.z, 2, ref tMin, ref tMax, ref axis, ref sign))
            {
                return false;
            }
            // A ray that starts inside a collider does not hit it, as in Unity.
            if (tMin < 0f || tMin > tMax || axis < 0)
            {
                return false;
            }
            distance = tMin;
            Vector3 n = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            normal = (t.rotation * n).normalized;
            return true;
        }

        static bool Slab(float o, float d, float min, float max, int index, ref float tMin, ref float tMax, ref int axis, ref float sign)
        {
            if (Math.Abs(d) < 1e-9f)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            float s = -1f;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
                s = 1f;
            }
            if (t1 > tMin)
            {
                tMin = t1;
                axis = index;
                sign = s;
            }
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }

    public class Collider2D : Behaviour
    {
        // The enabled 2D colliders of active objects, for the 2D raycaster.
        internal static readonly System.Collections.Generic.List<Collider2D> s_Enabled = new System.Collections.Generic.List<Collider2D>();
        static void ResetStandIn() { s_Enabled.Clear(); }
        void OnEnable() { s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }

        public Bounds bounds => ComputeBounds();

        /// <summary>
        /// A plain Collider2D here reports zero-size bounds at its transform's position, whereas
        /// Unity reports the bounds of the collider's actual shape.
        /// </summary>
        internal virtual Bounds ComputeBounds()
        {
            var b = new Bounds();
            b.center = transform.position;
            return b;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public Vector2 offset { get; set; }

        internal override Bounds ComputeBounds()
        {
            Transform t = transform;
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity, minZ = float.PositiveInfinity;
            float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity, maxZ = float.NegativeInfinity;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = t.TransformPoint(new Vector3(offset.x + ((i & 1) == 0 ? -hx : hx), offset.y + ((i & 2) == 0 ? -hy : hy), 0f));
                minX = Math.Min(minX, p.x);
                minY = Math.Min(minY, p.y);
                minZ = Math.Min(minZ, p.z);
                maxX = Math.Max(maxX, p.x);
                maxY = Math.Max(maxY, p.y);
                maxZ = Math.Max(maxZ, p.z);
            }
            var b = new Bounds();
            b.center = new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f);
            b.extents = new Vector3((maxX - minX) * 0.5f, (maxY - minY) * 0.5f, (maxZ - minZ) * 0.5f);
            return b;
        }
    }

    public class Rigidbody : Component
    {
        // Moves its object by its velocity on the frame clock (no gravity, no collision response).
        public Vector3 velocity { get; set; }

        void Update()
        {
            Vector3 v = velocity;
            if (v.x != 0f || v.y != 0f || v.z != 0f)
            {
                transform.position = transform.position + v * Time.deltaTime;
            }
        }
    }

    public class Physics
    {
        /// <summary>
        /// Only BoxColliders take part here, whereas Unity's Physics.Raycast tests every collider
        /// type in the scene.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 direction = ray.direction.normalized;
            BoxCollider best = null;
            float bestDistance = maxDistance;
            Vector3 bestNormal = Vector3.zero;
            foreach (BoxCollider box in BoxCollider.s_Boxes)
            {
                if (!box.enabled || !box.gameObject.activeInHierarchy || (layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (box.Intersect(ray.origin, direction, out float distance, out Vector3 normal) && distance <= bestDistance)
                {
                    best = box;
                    bestDistance = distance;
                    bestNormal = normal;
                }
            }
            if (best == null)
            {
                return false;
            }
            hitInfo = new RaycastHit(best, ray.origin + direction * bestDistance, bestNormal, bestDistance);
            return true;
        }
    }
}
