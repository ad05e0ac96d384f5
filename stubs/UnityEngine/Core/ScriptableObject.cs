// Stand-in for UnityEngine.ScriptableObject (Unity engine; not rebuilt).
using System;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>
        /// Public in Unity; here only the generic overload is public, and no overload takes a class
        /// name.
        /// </summary>
        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Construct(type);
            Blanks.Fill(so, null);
            Awaken(so);
            return so;
        }

        internal static ScriptableObject Construct(Type type)
        {
            try
            {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                Engine.TrackAsset(so);
                return so;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        internal static void Awaken(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
        }
    }
}
