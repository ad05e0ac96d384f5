// Stand-in for UnityEngine.Object.Instantiate: clones a hierarchy or an asset with its field values, re-pointing
// references inside the clone (Unity engine; not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Plain values nested deeper than this are shared with the original by reference, whereas
        /// Unity's serializer never shares a plain serialized object between an original and its
        /// clone.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? place)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original is ScriptableObject ? ScriptableObject.Construct(original.GetType()) : (Object)Fields.Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                copy.hideFlags = original.hideFlags;
                if (copy is ScriptableObject so)
                {
                    ScriptableObject.Awaken(so);
                }
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Engine.BeginDefer();
            try
            {
                GameObject root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from)
                    {
                        CopyFields(from, (Component)pair.Value, map);
                    }
                }
                Transform t = root.transform;
                if (place.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = place.Value.position;
                    t.rotation = place.Value.rotation;
                }
                else if (parent != null && !worldSpace)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                    t.SetParent(parent, true);
                }
                foreach (var pair in map.ToArray())
                {
                    if (pair.Value is Component c && !(c is Transform))
                    {
                        Blanks.Fill(c);
                    }
                }
            }
            finally
            {
                Engine.EndDefer();
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType(), source.activeSelf)
            {
                layer = source.layer,
                hideFlags = source.hideFlags,
            };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocal(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = Engine.Construct(c.GetType(), go);
                go.components.Add(copy);
                Engine.Track(copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).SetEnabledQuietly(b.enabled);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static FieldInfo[] FieldsToCopy(Type type)
        {
            if (!copyFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                {
                    bool standIn = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && (standIn ? !f.IsLiteral : Fields.IsSerialized(f)))
                        {
                            list.Add(f);
                        }
                    }
                }
                copyFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsToCopy(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
        }

        static object Copy(object value, Dictionary<object, object> map, int level)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (value is Events.UnityEventBase)
            {
                return Activator.CreateInstance(t); // listeners added in code are not serialized: a clone has none
            }
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || level > MaxDepth)
            {
                return value;
            }
            if (t.IsValueType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum)
                    {
                        f.SetValue(value, Copy(f.GetValue(value), map, level + 1));
                    }
                }
                return value;
            }
            // Two fields that point at one plain object get one shared copy here. Unity's default
            // serialization, without SerializeReference, gives each field its own copy.
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            if (value is Array array)
            {
                // Arrays of rank 2 or more are handed to the clone as the same instance here,
                // whereas Unity does not serialize multidimensional arrays at all.
                if (array.Rank != 1)
                {
                    return value;
                }
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, level + 1), i);
                }
                return copy;
            }
            if (Fields.ElementType(t) != null)
            {
                var list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, map, level + 1));
                }
                return list;
            }
            if (Fields.IsPlain(t))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[value] = copy;
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                {
                    foreach (FieldInfo f in b.GetFields(Declared))
                    {
                        f.SetValue(copy, Copy(f.GetValue(value), map, level + 1));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
