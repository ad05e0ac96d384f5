// Stand-in for UnityEngine.Resources and TextAsset: loads the JSON data assets under the Resources folders
// ({"$type": ..., "name": ..., fields...}; asset references by resources path or inline with their own "$type")
// and prefab assets ({"$type": "GameObject", "name": ..., "layer": ..., "components": [{"$type": ..., fields or
// properties...}], "children": [...]}, where "#" or "#Child/Path" refers to an object of the prefab itself)
// (Unity engine; not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public string text { get; internal set; } = "";

        public override string ToString()
        {
            return text;
        }
    }

    public sealed class Resources
    {
        static readonly string[] ArtTypes = { "Sprite", "Texture", "Texture2D", "AudioClip", "Material", "Font", "VideoClip", "AnimationClip", "TMP_FontAsset" };
        /// <summary>
        /// This stub finds only .json and .txt files, whereas Unity also loads TextAssets from
        /// other extensions such as .bytes, .csv or .xml.
        /// </summary>
        static readonly string[] Extensions = { ".json", ".txt" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, List<Type>> typesByName;
        static int assemblyCount;
        static GameObject prefabHolder;
        [ThreadStatic] static List<(object target, FieldInfo field, string path)> prefabRefs;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            string folder = Normalize(path);
            foreach (string root in Engine.ResourcesRoots)
            {
                string dir = Path.Combine(root, folder);
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (Extensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                    {
                        string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                        if (Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), typeof(T)) is T asset && !found.Contains(asset))
                        {
                            found.Add(asset);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            // This stub looks the path up in the Resources folders with its extension removed,
            // unlike Unity, which reads from the engine's built-in resources.
            return Load(Path.ChangeExtension(path, null), typeof(T)) as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // This stub drops only the cache entry and accepts any object, whereas Unity unloads
            // the asset from memory and rejects GameObjects and components.
            foreach (var kv in cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).ToList())
            {
                cache.Remove(kv.Key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The returned operation completes without unloading anything in this stub, unlike
            // Unity, which frees assets that are no longer referenced.
            return Scheduler.Operation(op => true);
        }

        internal static void Clear()
        {
            cache.Clear();
        }

        static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }

        internal static Object Load(string path, Type type)
        {
            path = Normalize(path);
            bool asText = type == typeof(TextAsset);
            string key = (asText ? "text:" : "") + path;
            if (cache.TryGetValue(key, out Object cached) && cached)
            {
                return type.IsInstanceOfType(cached) ? cached : cached is GameObject prefab ? prefab.GetComponent(type) : null;
            }
            string file = FindFile(path);
            Object asset = null;
            if (file != null)
            {
                string text = File.ReadAllText(file);
                JObject json = null;
                if (!asText && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        json = JObject.Parse(text);
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                    }
                }
                if (json != null && (json["$type"] != null || type != typeof(Object)))
                {
                    asset = ReadAsset(json, type, Path.GetFileName(path), key);
                }
                else if (type.IsAssignableFrom(typeof(TextAsset)))
                {
                    asset = new TextAsset { name = Path.GetFileName(path), text = text };
                    cache[key] = asset;
                }
            }
            else if (ArtTypes.Contains(type.Name) && type.Assembly == typeof(Object).Assembly)
            {
                // With no file, this stub makes and caches a blank asset of one of these art
                // types, where Unity would return null for a missing path.
                asset = (Object)Fields.Create(type);
                asset.name = Path.GetFileName(path);
                cache[key] = asset;
            }
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        static string FindFile(string path)
        {
            foreach (string root in Engine.ResourcesRoots)
            {
                foreach (string ext in Extensions)
                {
                    string file = Path.Combine(root, path + ext);
                    if (File.Exists(file))
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        static Object ReadAsset(JObject json, Type expected, string defaultName, string cacheKey)
        {
            string typeName = (string)json["$type"];
            if (typeName == "GameObject" && (expected == typeof(Object) || expected == typeof(GameObject) || typeof(Component).IsAssignableFrom(expected)))
            {
                return ReadPrefab(json, expected, defaultName, cacheKey);
            }
            Type type = typeName == null ? expected : FindType(typeName, expected);
            if (type == null && typeName != null && FindType(typeName, typeof(Object)) != null)
            {
                return null;
            }
            if (type == null || type.IsAbstract || !typeof(Object).IsAssignableFrom(type)
                || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                Debug.LogError("Resources: can't load '" + defaultName + "' as " + (string)json["$type"] + " (" + expected.Name + ")");
                return null;
            }
            bool isScriptable = typeof(ScriptableObject).IsAssignableFrom(type);
            Object asset = isScriptable ? ScriptableObject.Construct(type) : (Object)Fields.Create(type);
            asset.name = defaultName;
            if (cacheKey != null)
            {
                cache[cacheKey] = asset;
            }
            Populate(asset, json);
            Blanks.Fill(asset, null);
            if (isScriptable)
            {
                ScriptableObject.Awaken((ScriptableObject)asset);
            }
            return asset;
        }

        // A prefab asset lies under an inactive holder outside the scenes, as in the project's assets: Instantiate clones it active.
        static Object ReadPrefab(JObject json, Type expected, string defaultName, string cacheKey)
        {
            if (!prefabHolder)
            {
                prefabHolder = new GameObject("Prefab assets");
                prefabHolder.SetActive(false);
                Object.DontDestroyOnLoad(prefabHolder);
            }
            var refs = new List<(object target, FieldInfo field, string path)>();
            List<(object, FieldInfo, string)> outer = prefabRefs;
            prefabRefs = refs;
            GameObject root;
            try
            {
                root = ReadPrefabObject(json, prefabHolder.transform, defaultName);
            }
            finally
            {
                prefabRefs = outer;
            }
            if (cacheKey != null)
            {
                cache[cacheKey] = root;
            }
            foreach (var (target, field, path) in refs)
            {
                Transform at = root.transform;
                foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    at = at?.children.FirstOrDefault(c => c.gameObject.name == part);
                }
                field.SetValue(target, at == null ? null : field.FieldType == typeof(GameObject) ? at.gameObject : (object)at.gameObject.GetComponent(field.FieldType));
            }
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
            {
                Blanks.Fill(c);
            }
            return expected == typeof(Object) || expected == typeof(GameObject) ? root : root.GetComponent(expected);
        }

        static GameObject ReadPrefabObject(JObject json, Transform parent, string defaultName)
        {
            var go = new GameObject((string)json["name"] ?? defaultName);
            go.transform.SetParent(parent, false);
            if (json["layer"] != null)
            {
                go.layer = LayerMask.NameToLayer((string)json["layer"]);
            }
            foreach (JObject item in json["components"] ?? new JArray())
            {
                Type type = FindType((string)item["$type"], typeof(Component));
                if (type == null)
                {
                    Debug.LogError("Resources: prefab '" + go.name + "' has no component type " + (string)item["$type"]);
                    continue;
                }
                Component c = go.GetComponent(type) ?? Engine.Construct(type, go);
                if (!go.components.Contains(c))
                {
                    go.components.Add(c);
                    Engine.Track(c);
                }
                Populate(c, item);
            }
            foreach (Component c in go.components.ToArray())
            {
                foreach (RequireComponent req in c.GetType().GetCustomAttributes<RequireComponent>(true))
                {
                    foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    {
                        if (r != null && go.GetComponent(r) == null)
                        {
                            go.AddComponent(r);
                        }
                    }
                }
            }
            foreach (JObject child in json["children"] ?? new JArray())
            {
                ReadPrefabObject(child, go.transform, "GameObject");
            }
            return go;
        }

        static void Populate(object target, JObject json)
        {
            Type type = target.GetType();
            foreach (JProperty p in json.Properties())
            {
                if (p.Name == "$type")
                {
                    continue;
                }
                FieldInfo f = FindField(type, p.Name);
                PropertyInfo property = f == null && target is Component ? type.GetProperty(p.Name) : null;
                if (f != null && prefabRefs != null && p.Value.Type == JTokenType.String && ((string)p.Value).StartsWith("#", StringComparison.Ordinal)
                    && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
                {
                    prefabRefs.Add((target, f, ((string)p.Value).Substring(1)));
                }
                else if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(p.Value, property.PropertyType, null));
                }
                else if (f != null)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, f.GetValue(target)));
                }
                else if (p.Name == "name" && target is Object o)
                {
                    o.name = (string)p.Value;
                }
                else
                {
                    Debug.LogWarning("Resources: " + type.Name + " has no serialized field '" + p.Name + "'");
                }
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            FieldInfo[] fields = Fields.Serialized(type);
            return fields.FirstOrDefault(f => f.Name == name)
                ?? fields.FirstOrDefault(f => f.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == name));
        }

        static object Convert(JToken token, Type type, object existing)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (token.Type == JTokenType.String)
                {
                    Object loaded = Load((string)token, type);
                    if (loaded == null)
                    {
                        Debug.LogWarning("Resources: missing asset '" + (string)token + "' (" + type.Name + ")");
                    }
                    return loaded;
                }
                return ReadAsset((JObject)token, type, type.Name, null);
            }
            if (type.IsEnum)
            {
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
            }
            Type element = Fields.ElementType(type);
            if (element != null && token is JArray array)
            {
                var items = array.Select(item => Convert(item, element, null)).ToList();
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        result.SetValue(items[i], i);
                    }
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                items.ForEach(item => list.Add(item));
                return list;
            }
            if (token is JObject obj && !type.IsPrimitive && type != typeof(string))
            {
                Type actual = obj["$type"] != null ? FindType((string)obj["$type"], type) ?? type : type;
                object target = existing != null && existing.GetType() == actual ? existing : Fields.NewPlain(actual);
                Populate(target, obj);
                return target;
            }
            return token.ToObject(type);
        }

        internal static Type FindType(string name, Type expected)
        {
            int count = AppDomain.CurrentDomain.GetAssemblies().Length;
            if (typesByName == null || count != assemblyCount)
            {
                assemblyCount = count;
                typesByName = new Dictionary<string, List<Type>>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a == typeof(Object).Assembly || Engine.IsGameAssembly(a)))
                {
                    foreach (Type t in Engine.LoadableTypes(a))
                    {
                        foreach (string n in new[] { t.Name, t.FullName })
                        {
                            if (n != null)
                            {
                                if (!typesByName.TryGetValue(n, out List<Type> list))
                                {
                                    typesByName[n] = list = new List<Type>();
                                }
                                list.Add(t);
                            }
                        }
                    }
                }
            }
            if (!typesByName.TryGetValue(name, out List<Type> candidates))
            {
                return null;
            }
            List<Type> fitting = candidates.Where(expected.IsAssignableFrom).Distinct().ToList();
            if (fitting.Count > 1)
            {
                Debug.LogWarning("Resources: type name '" + name + "' is ambiguous; using " + fitting[0].FullName);
            }
            return fitting.FirstOrDefault();
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static List<string> resourcesRoots;

        public static List<string> ResourcesRoots
        {
            get
            {
                if (resourcesRoots == null)
                {
                    resourcesRoots = Directory.Exists(DataPath)
                        ? Directory.EnumerateDirectories(DataPath, "Resources", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal).ToList()
                        : new List<string>();
                }
                return resourcesRoots;
            }
            set { resourcesRoots = value; }
        }
    }
}
