// Stand-in for UnityEngine.Transform (Unity engine; not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPos;
        Quaternion localRot = new Quaternion(0f, 0f, 0f, 1f);
        Vector3 localScl = new Vector3(1f, 1f, 1f);

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = QMath.Normalize(value); } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : QMath.Mul(parentTransform.rotation, localRot); }
            set { localRotation = parentTransform == null ? value : QMath.Mul(QMath.Inverse(parentTransform.rotation), value); }
        }

        /// <summary>
        /// Public in Unity, internal here. It multiplies scales component by component up the chain
        /// and ignores parent rotation, whereas Unity derives lossyScale from the world matrix, so
        /// a rotated, non-uniformly scaled parent gives different values.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScl : QMath.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 eulerAngles
        {
            get { return QMath.ToEuler(rotation); }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = QMath.FromTo(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = QMath.FromTo(Vector3.up, value); }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Public in Unity, internal here.
        /// </summary>
        internal Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            // An out-of-range index throws ArgumentOutOfRangeException from the list here; Unity
            // throws a UnityException instead.
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a snapshot of the children, so reparenting inside a foreach doesn't
            // change the loop; Unity's enumerator reads childCount and GetChild live at each step.
            return children.ToArray().GetEnumerator();
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPos + localRot * QMath.Scale(localScl, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 v = QMath.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return QMath.Inverse(rotation) * direction;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Translate(float x, float y, float z, Space relativeTo)
        {
            Translate(new Vector3(x, y, z), relativeTo);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = QMath.Mul(localRot, q);
            }
            else
            {
                rotation = QMath.Mul(q, rotation);
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public virtual void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
            {
                return;
            }
            for (Transform p = parent; p != null; p = p.parentTransform)
            {
                if (p == this)
                {
                    Debug.LogError("SetParent: a transform can't be the parent of its own ancestor.");
                    return;
                }
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            int oldScene = root.gameObject.sceneHandle;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (parent == null)
            {
                gameObject.sceneHandle = oldScene;
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScl = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Engine.ActivationChanged(gameObject, !wasActive);
            }
        }

        internal void Detach()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }

        public int GetSiblingIndex()
        {
            // A transform with no parent gives 0 here; Unity gives its index among the scene's
            // root objects.
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // With no parent this does nothing; Unity reorders the transform among the scene's
            // root objects.
            if (parentTransform != null)
            {
                List<Transform> list = parentTransform.children;
                list.Remove(this);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        internal void TakeOver(Transform old)
        {
            localPos = old.localPos;
            localRot = old.localRot;
            localScl = old.localScl;
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform c in children)
            {
                c.parentTransform = this;
            }
            old.children.Clear();
            old.parentTransform = null;
        }

        internal void CopyLocal(Transform from)
        {
            localPos = from.localPos;
            localRot = from.localRot;
            localScl = from.localScl;
        }
    }

    static class QMath
    {
        internal static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        internal static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-6f ? new Quaternion(0f, 0f, 0f, 1f) : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        internal static Quaternion FromTo(Vector3 from, Vector3 to)
        {
            Vector3 a = from.normalized, b = to.normalized;
            float dot = a.x * b.x + a.y * b.y + a.z * b.z;
            if (dot < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(new Vector3(1f, 0f, 0f), a);
                if (axis.magnitude < 1e-6f)
                {
                    axis = Vector3.Cross(new Vector3(0f, 1f, 0f), a);
                }
                return Quaternion.AngleAxis(180f, axis.normalized);
            }
            Vector3 c = Vector3.Cross(a, b);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
        }

        internal static Vector3 ToEuler(Quaternion q)
        {
            double x = q.x, y = q.y, z = q.z, w = q.w;
            double m12 = 2 * (y * z - w * x);
            double ex, ey, ez;
            if (Math.Abs(m12) > 0.999999)
            {
                ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
                ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                ez = 0;
            }
            else
            {
                ex = Math.Asin(-m12);
                ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
            }
            return new Vector3(Deg(ex), Deg(ey), Deg(ez));
        }

        static float Deg(double radians)
        {
            double d = radians * 180.0 / Math.PI % 360.0;
            return (float)(d < 0 ? d + 360.0 : d);
        }
    }
}
