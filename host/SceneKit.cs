// Host helpers (no Unity counterpart): what the editor does when it places objects in a scene and sets their
// inspector fields. Fields left unset get the stand-in's blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static class SceneKit
    {
        /// <summary>
        /// DeclaredOnly makes each lookup search one class only; Field climbs the base types
        /// itself, so a private field declared in a base class is still found, and on a name clash
        /// the most derived declaration wins.
        /// </summary>
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                // Passing false keeps the local position, rotation and scale rather than the world
                // ones, so the new child starts at its parent's origin.
                go.transform.SetParent(parent, false);
            }
            go.SetActive(active);
            return go;
        }

        public static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        // Adds a component and sets inspector fields: Add<T>(go, "field", value, "field2", value2...).
        public static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            var c = go.AddComponent<T>();
            // Names and values are read in pairs, and a trailing name with no value is dropped:
            // with five entries, the pairs at 0-1 and 2-3 are set and entry 4 is ignored.
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                Set(c, (string)fields[i], fields[i + 1]);
            }
            return c;
        }

        public static T Get<T>(object target, string field)
        {
            return (T)Field(target, field).GetValue(target);
        }

        static FieldInfo Field(object target, string field)
        {
            // The search runs from the runtime type up to object and throws MissingFieldException,
            // naming that type, if no level declares the field.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Instance);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // Sets a serialized field; a blank placeholder it replaces is removed, as if the editor had never made it.
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = Field(target, field);
            // A sequence that the field cannot hold as it is gets copied into the field's own
            // shape: a List<Rune> given to a Rune[] field becomes a new Rune[] of the same count,
            // and an array given to a List field becomes a List. Strings are excluded because they
            // are also sequences, of chars.
            if (value is IEnumerable items && !(value is string) && f.FieldType != value.GetType() && !f.FieldType.IsInstanceOfType(value))
            {
                Type element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (object item in items)
                {
                    list.Add(item);
                }
                if (f.FieldType.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    value = array;
                }
                else
                {
                    value = list;
                }
            }
            // A child is removed only when the target is a component, the old value is a different
            // Unity object, and that object's GameObject is a direct child of the target's object
            // and is named exactly after the field.
            if (target is Component host && f.GetValue(target) is Object old && !ReferenceEquals(old, value))
            {
                GameObject blank = old as GameObject ?? (old as Component)?.gameObject;
                if (blank != null && blank.name == field && blank.transform.parent == host.transform)
                {
                    // Destroyed at once, not at the end of the frame, so later hierarchy lookups
                    // no longer see the placeholder.
                    Object.DestroyImmediate(blank);
                }
            }
            f.SetValue(target, value);
        }

        public static Button MakeButton(string name, Transform parent, bool active = true)
        {
            GameObject go = Ui(name, parent, active);
            go.AddComponent<Image>();
            return go.AddComponent<Button>();
        }

        public static TextMeshProUGUI MakeText(string name, Transform parent, string text = "")
        {
            var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        public static TextLocalizer MakeLocalized(string name, Transform parent, string key = "")
        {
            TextMeshProUGUI text = MakeText(name, parent);
            return Add<TextLocalizer>(text.gameObject, "textComponent", text, "key", key);
        }

        // The project-typed parts an editor object holds (text localizers, select listeners, tips): one child each,
        // named after the field, for every such field still unset.
        public static void Parts(Component owner, params Type[] types)
        {
            // The walk stops at MonoBehaviour, so only fields declared by the owner's own classes
            // are filled.
            for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Instance))
                {
                    // Types match exactly, not by subclass; a field that already holds a live
                    // object is left alone, and Unity's null comparison counts a destroyed object
                    // as unset.
                    if (Array.IndexOf(types, f.FieldType) < 0 || f.GetValue(owner) as Object != null)
                    {
                        continue;
                    }
                    Component part = f.FieldType == typeof(TextLocalizer) ? MakeLocalized(f.Name, owner.transform)
                        : Ui(f.Name, owner.transform).AddComponent(f.FieldType);
                    if (part is TipElement tip)
                    {
                        // A tip also gets a text child named "Tip" under the owner, set as its
                        // textTarget.
                        Set(tip, "textTarget", MakeText("Tip", owner.transform));
                    }
                    // Assigned directly rather than through Set, since the field held nothing to
                    // replace.
                    f.SetValue(owner, part);
                }
            }
        }

        // An inspector array of UI parts (labels, icons, localizers), one child each: name1, name2...
        public static T[] Many<T>(string name, Transform parent, int count) where T : Component
        {
            var parts = new T[count];
            for (int i = 0; i < count; i++)
            {
                // Children are numbered from one, so a count of 3 with name "Icon" makes Icon1,
                // Icon2 and Icon3; localizers and texts come with their text component, other
                // types get a bare UI child.
                parts[i] = typeof(T) == typeof(TextLocalizer) ? (T)(Component)MakeLocalized(name + (i + 1), parent)
                    : typeof(T) == typeof(TextMeshProUGUI) ? (T)(Component)MakeText(name + (i + 1), parent) : Ui(name + (i + 1), parent).AddComponent<T>();
            }
            return parts;
        }

        // A prefab asset: an object under an inactive holder, outside the live hierarchy, that Instantiate clones.
        public static GameObject Prefab(string name, Transform holder)
        {
            // The object keeps its own active flag set, so it stays out of play only through its
            // holder, while clones of it start active.
            return Go(name, holder);
        }

        public static T Load<T>(string path) where T : Object
        {
            T asset = Resources.Load<T>(path);
            if (asset == null)
            {
                // The error is logged and null is still returned, so the caller stores null in
                // whatever field it sets.
                Debug.LogError("Host: missing data asset Resources/" + path + " (" + typeof(T).Name + ")");
            }
            return asset;
        }
    }
}
