// Stands in for the Unity engine: which fields its serializer keeps (what a scene, prefab or copy carries).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Serialization
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> cache = new ConcurrentDictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields, not [NonSerialized], not readonly, of a type the serializer keeps.
        internal static FieldInfo[] Fields(Type type)
        {
            return cache.GetOrAdd(type, t =>
            {
                var list = new List<FieldInfo>();
                for (var cur = t; cur != null && cur != typeof(Object) && cur != typeof(object); cur = cur.BaseType)
                    foreach (var f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && Keeps(f.FieldType))
                            list.Add(f);
                return list.ToArray();
            });
        }

        internal static bool Keeps(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && KeepsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return KeepsElement(t.GetGenericArguments()[0]);
            return KeepsElement(t);
        }

        static bool KeepsElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            // Here any struct passes, with or without [Serializable]. Unity's serializer keeps a
            // custom struct only when it is marked [Serializable].
            return t.IsValueType || (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System"));
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return null; }
        }
    }
}
