// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine; not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;
        internal bool started;
        // The frame messages its type answers (FixedUpdate, Update, LateUpdate), found once.
        internal System.Reflection.MethodInfo[] frameMessages;
        GameObject owner;

        public Component()
        {
            owner = Engine.ConstructingFor;
        }

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform { get { return owner?.transform; } }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        /// <summary>
        /// GetComponents is internal in this stub, so game code cannot call it, while it is public
        /// on Unity's Component. It skips destroyed components.
        /// </summary>
        internal T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in owner.components)
            {
                if (c is T t && !c.destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> result)
        {
            GetComponentsInChildren(false, result);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            owner.Collect(result, includeInactive, false);
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            owner.SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value)
        {
            owner.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        internal virtual bool Enabled { get { return true; } }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && !destroyed && gameObject != null && gameObject.activeInHierarchy)
                {
                    Messages.Call(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal override bool Enabled { get { return isEnabled; } }

        internal void SetEnabledQuietly(bool value)
        {
            isEnabled = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (gameObject == null || !gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Scheduler.Invoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.Invoke(this, methodName, time, repeatRate);
        }
    }
}
