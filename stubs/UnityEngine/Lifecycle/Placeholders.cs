// Stands in for the Unity engine: blank placeholders for what a scene or prefab would have filled in.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Placeholders
    {
        // Placeholders made to fill fields get their own fields filled only this deep, so cycles of types end.
        internal const int MaxDepth = 3;

        // Fills the null serialized fields that the game's own classes declare, as a scene or prefab would.
        internal static void Fill(Component comp, int depth)
        {
            FillObject(comp, comp.gameObject, depth, 0);
        }

        static void FillObject(object target, GameObject host, int depth, int nesting)
        {
            if (depth >= MaxDepth || nesting > 5) return;
            foreach (var f in Serialization.Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(t)) f.SetValue(target, Serialization.New(t));
                else if (typeof(Object).IsAssignableFrom(t)) f.SetValue(target, Make(t, f.Name, host, depth + 1));
                else if (!t.IsValueType)
                {
                    var value = Serialization.New(t);
                    if (value == null) continue;
                    f.SetValue(target, value);
                    FillObject(value, host, depth, nesting + 1);
                }
            }
        }

        // A blank object of the type: a child GameObject, a child carrying the component, or a blank asset.
        internal static Object Make(Type type, string name, GameObject host, int depth)
        {
            if (type == typeof(GameObject)) return NewObject(name, host, depth);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && type != typeof(Component)) return null;
                // A singleton's field in a scene names the scene's one instance: use it if it is there.
                if (IsSingleton(type))
                    foreach (var existing in Player.SceneObjects())
                        foreach (var c in existing.components)
                            if (c.GetType() == type && !c.destroyed) return c;
                var go = NewObject(name, host, depth);
                if (type == typeof(Component) || type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
                return Lifecycle.AddComponent(go, type, depth);
            }
            return Asset(type, name);
        }

        // The self-typed base pattern, class T : Base<T>, marks a type with one instance.
        static bool IsSingleton(Type type)
        {
            for (var b = type.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && Array.IndexOf(b.GetGenericArguments(), type) >= 0) return true;
            return false;
        }

        static GameObject NewObject(string name, GameObject host, int depth)
        {
            var go = new GameObject(name, host != null && host.isAsset) { isPlaceholder = true, placeholderDepth = depth };
            if (host != null)
            {
                go.transform.parentTransform = host.transform;
                host.transform.children.Add(go.transform);
            }
            return go;
        }

        // A blank asset (sprite, clip, material, prefab...) of the type; null for a type that cannot be made.
        internal static Object Asset(Type type, string name)
        {
            if (type == typeof(GameObject) || type == typeof(Object) || type == typeof(object)) return new GameObject(name, true) { isPlaceholder = true };
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var go = new GameObject(name, true) { isPlaceholder = true };
                return go.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            var obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Serialization.New(type);
            if (obj != null) obj.name = name;
            return obj;
        }

        // A blank placeholder GameObject asked for a component it lacks gets a new one.
        internal static Component Supply(GameObject go, Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            return Lifecycle.AddComponent(go, type, go.placeholderDepth);
        }
    }
}
