// Stand-in for UnityEngine.JsonUtility: Unity's field rules (public and [SerializeField] fields) on Newtonsoft.Json
// (Unity engine; not rebuilt).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            // Unlike Unity, which rejects types deriving from MonoBehaviour or ScriptableObject,
            // this stub accepts any T.
            object target = typeof(T).IsValueType ? default(T) : RuntimeHelpers.GetUninitializedObject(typeof(T));
            FromJsonOverwrite(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonSerializer.Create(settings).Populate(new System.IO.StringReader(json), objectToOverwrite);
            Blanks.Fill(objectToOverwrite, null);
        }

        sealed class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Fields of UnityEngine.Object types are left out entirely in this stub, whereas
                // Unity writes them as instance IDs.
                return Fields.Serialized(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null || c.CreatorParameters.Count > 0)
                {
                    c.OverrideCreator = null;
                    c.CreatorParameters.Clear();
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return c;
            }
        }
    }
}
