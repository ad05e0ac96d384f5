// Stand-in for UnityEngine.GameObject (Unity engine; not rebuilt).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int sceneHandle;
        bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = Engine.ActiveSceneHandle;
            Engine.Register(this);
            AttachTransform(typeof(Transform));
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, Type transformType, bool activeSelf)
        {
            this.name = name;
            active = activeSelf;
            sceneHandle = Engine.ActiveSceneHandle;
            Engine.Register(this);
            AttachTransform(transformType);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is accepted here, whereas Unity allows layers 0 to 31 only.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Engine.ActivationChanged(this, !was);
            }
        }

        Transform AttachTransform(Type type)
        {
            Transform t = (Transform)Engine.Construct(type, this);
            Transform old = transform;
            transform = t;
            if (old == null)
            {
                components.Insert(0, t);
            }
            else
            {
                components[components.IndexOf(old)] = t;
                t.TakeOver(old);
                old.destroyed = true;
            }
            Engine.Track(t);
            return t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type.IsInstanceOfType(transform) ? transform : AttachTransform(type);
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    // The component being added meets its own requirement (SharedBattleData requires itself).
                    if (r != null && !r.IsAssignableFrom(type) && GetComponent(r) == null)
                    {
                        AddComponent(r);
                    }
                }
            }
            Component c = Engine.Construct(type, this);
            components.Add(c);
            Engine.Track(c);
            Blanks.Fill(c);
            if (activeInHierarchy && !Engine.Deferring)
            {
                Engine.Wake(c);
            }
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        internal void Collect<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(list, includeInactive, firstOnly);
                if (firstOnly && list.Count > 0)
                {
                    return;
                }
            }
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        internal void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                // Components on inactive GameObjects still get the message here, whereas Unity
                // sends no messages to inactive objects.
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= Messages.Send(c, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
