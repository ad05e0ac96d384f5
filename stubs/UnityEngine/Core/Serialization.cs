// Stand-in for Unity's serialization rules (which fields are serialized) and the blank placeholders that stand in
// for the editor's scene wiring (Unity engine; not rebuilt).
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Fields
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Serialized(Type type)
        {
            if (!serialized.TryGetValue(type, out FieldInfo[] fields))
            {
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                fields = chain.SelectMany(t => t.GetFields(Declared)).Where(IsSerialized).ToArray();
                serialized[type] = fields;
            }
            return fields;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return allowCollection && IsSerializableType(element, false);
            }
            return IsPlain(t) || (t.IsValueType && (t.Attributes & TypeAttributes.Serializable) != 0 && !IsSystem(t));
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        internal static bool IsPlain(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && (t.Attributes & TypeAttributes.Serializable) != 0
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !IsSystem(t);
        }

        static bool IsSystem(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);
        }

        internal static object NewPlain(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        internal static object Create(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        internal static bool IsStandInEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && !t.IsAbstract && !t.ContainsGenericParameters && t != typeof(Object)
                && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject)
                && t != typeof(QualitySettings);
        }
    }

    static class Blanks
    {
        /// <summary>
        /// Nested plain objects are filled only down to depth 7 here, while Unity's serializer goes
        /// down to depth 10.
        /// </summary>
        const int MaxDepth = 7;
        static int objectDepth;

        internal static void Fill(Component c)
        {
            if (!(c is Transform))
            {
                Fill(c, c.gameObject);
            }
        }

        internal static void Fill(object target, GameObject host)
        {
            FillObject(target, host, 0);
        }

        static void FillObject(object target, GameObject host, int level)
        {
            if (level > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo f in Fields.Serialized(target.GetType()))
            {
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = Blank(f.FieldType, f.Name, host, level);
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
                else if (Fields.IsPlain(f.FieldType) && Fields.IsPlain(value.GetType()))
                {
                    FillObject(value, host, level + 1);
                }
            }
        }

        static object Blank(Type t, string name, GameObject host, int level)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                // Unity leaves an unassigned object reference null. For the stub's own engine
                // types, the stub instead builds a child GameObject named after the field and adds
                // the component to it, or it makes a new asset; this nests at most four levels.
                return host != null && Fields.IsStandInEngineType(t) && objectDepth < 4 ? EngineBlank(t, name, host) : null;
            }
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (Fields.ElementType(t) != null)
            {
                return Activator.CreateInstance(t);
            }
            if (Fields.IsPlain(t) && level < MaxDepth)
            {
                object o = Fields.NewPlain(t);
                FillObject(o, host, level + 1);
                return o;
            }
            return null;
        }

        static Object EngineBlank(Type t, string name, GameObject host)
        {
            objectDepth++;
            try
            {
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    var child = new GameObject(name);
                    child.transform.SetParent(host.transform, false);
                    if (t == typeof(GameObject))
                    {
                        return child;
                    }
                    Component c = child.AddComponent(t);
                    if (c is UI.Selectable selectable)
                    {
                        // As the editor's default button or toggle: an Image child as its target graphic.
                        selectable.targetGraphic = child.AddComponent<UI.Image>();
                    }
                    return c;
                }
                Object asset = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Fields.Create(t);
                asset.name = name;
                return asset;
            }
            finally
            {
                objectDepth--;
            }
        }
    }
}
