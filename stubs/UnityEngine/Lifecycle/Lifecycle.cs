// Stands in for the Unity engine: adding components, activation (Awake, OnEnable, OnDisable) and destruction (OnDestroy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Lifecycle
    {
        internal static Component CreateInstance(Type type)
        {
            return (Component)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, null, null);
        }

        internal static Component AddComponent(GameObject go, Type type, int depth)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent cannot add " + type.FullName);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && go.components.All(c => !t.IsInstanceOfType(c)))
                        AddComponent(go, t, depth);
            var comp = CreateInstance(type);
            comp.gameObject = go;
            go.components.Add(comp);
            if (comp is MonoBehaviour mb) Player.Register(mb);
            // Unity leaves the object-reference fields of a component added at runtime null; this
            // stub fills the component's empty serialized fields with placeholders instead, and
            // those placeholders can be new child GameObjects under go.
            Placeholders.Fill(comp, depth);
            if (go.activeInHierarchy) Activate(comp);
            return comp;
        }

        // Awake (once) and OnEnable for a behaviour that is now active in the hierarchy.
        internal static void Activate(Component comp)
        {
            if (!(comp is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        internal static void Deactivate(Component comp)
        {
            if (!(comp is MonoBehaviour mb) || !mb.enabledCalled) return;
            mb.enabledCalled = false;
            Messages.Send(mb, "OnDisable");
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Subtree(child.gameObject))
                    yield return g;
        }

        // Runs a change of activeSelf or of the parent, then sends Awake/OnEnable or OnDisable to what changed.
        internal static void ChangeActive(GameObject go, Action change)
        {
            var before = Subtree(go).ToDictionary(g => g, g => g.activeInHierarchy);
            change();
            foreach (var g in Subtree(go).ToList())
            {
                bool was = before.TryGetValue(g, out var b) && b, now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (var c in g.components.ToList())
                {
                    if (now) Activate(c);
                    else
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void ChangeEnabled(Behaviour b, Action change)
        {
            change();
            if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else Deactivate(mb);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            var all = Subtree(go).ToList();
            foreach (var g in all)
                foreach (var c in g.components.ToList())
                    Deactivate(c);
            foreach (var g in all)
            {
                foreach (var c in g.components.ToList())
                    DestroyComponentState(c);
                g.destroyed = true;
                Player.Unregister(g);
            }
            go.transform.DetachRaw();
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            Deactivate(c);
            DestroyComponentState(c);
            c.gameObject.components.Remove(c);
        }

        static void DestroyComponentState(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                if (mb.awoken) Messages.Send(mb, "OnDestroy");
                Player.Unregister(mb);
            }
            c.destroyed = true;
        }
    }
}
