// Stand-in for the Unity engine (UnityEngine.JsonUtility): Unity's field rules on top of Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// Dictionary fields still go through Newtonsoft's dictionary contract, while Unity's
        /// serializer skips them.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        /// <summary>
        /// Newtonsoft also reads top-level arrays and primitives here, which Unity's JsonUtility
        /// rejects.
        /// </summary>
        public static T FromJson<T>(string json) { object o = JsonConvert.DeserializeObject<T>(json, settings); Fill(o, 0); return (T)o; }

        static List<FieldInfo> SerializedFields(Type type)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))));
            return list;
        }

        // Unity's serializer leaves no serialized list, array or serializable class null
        static void Fill(object o, int depth)
        {
            if (o == null || depth > 8 || o.GetType().Assembly == typeof(object).Assembly) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                var v = f.GetValue(o);
                var t = f.FieldType;
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else if (t.IsClass && t.IsSerializable && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
                    f.SetValue(o, v);
                }
                if (v is System.Collections.IList list) foreach (var e in list) Fill(e, depth + 1);
                else Fill(v, depth + 1);
            }
        }
    }
}
