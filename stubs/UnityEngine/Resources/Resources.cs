// Stands in for the Unity engine: Resources.Load reading 002_Assets/Resources (data from files, art as blank placeholders).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                var file = FindFile(path, ".txt", ".json", ".bytes", ".csv", ".xml");
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var file = FindFile(path, ".json");
                return file == null ? null : UnitySerializer.FromJson(File.ReadAllText(file), type, Path.GetFileName(path));
            }
            // Any other type gives a blank placeholder even when no asset exists at the path,
            // unlike Unity, which returns null for a missing asset.
            return Placeholders.Asset(type, Path.GetFileName(path));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed and the operation is complete as soon as it is returned.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static string FindFile(string path, params string[] extensions)
        {
            var root = Player.ResourcesRoot;
            return extensions.Select(e => Path.Combine(root, path + e)).FirstOrDefault(File.Exists);
        }
    }

    // Unity's serializer as JSON: public fields and [SerializeField] private fields, no properties.
    internal static class UnitySerializer
    {
        class Resolver : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialization.Fields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Resolver() };

        internal static Object FromJson(string json, Type type, string name)
        {
            var obj = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(json, obj, settings);
            obj.name = name;
            return obj;
        }
    }
}
