// Stands in for the Unity engine: GameObject, the holder of components in the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform ownTransform;
        bool active = true;
        internal bool keepOnLoad;       // DontDestroyOnLoad was asked for this root
        internal bool isAsset;          // a prefab or other asset: outside the scene, runs nothing
        internal bool isPlaceholder;    // blank stand-in for what a scene or prefab would hold
        internal int placeholderDepth;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every object gets a RectTransform, where Unity gives a plain Transform to any object
            // that is not a UI element.
            ownTransform = new RectTransform();
            ownTransform.gameObject = this;
            components.Add(ownTransform);
            if (!asset) Player.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return ownTransform; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !isAsset && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            Lifecycle.ChangeActive(this, () => active = value);
        }

        internal void SetActiveRaw(bool value) { active = value; }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Lifecycle.AddComponent(this, componentType, placeholderDepth); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // A placeholder makes up a missing component through Placeholders.Supply, where Unity
            // returns null.
            return isPlaceholder ? Placeholders.Supply(this, type) : null;
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = InChildren(type, includeInactive).FirstOrDefault();
            if (found == null && isPlaceholder) found = Placeholders.Supply(this, type);
            return found;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
                if (c != null) return c;
            }
            return isPlaceholder ? Placeholders.Supply(this, type) : null;
        }

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            foreach (var child in transform.children.ToList())
                foreach (var c in child.gameObject.InChildren(type, includeInactive))
                    yield return c;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Player.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    var path = name.TrimStart('/');
                    var first = path.Split('/')[0];
                    if (go.transform.parent == null && go.name == first)
                    {
                        var t = go.transform.Find(path.Substring(first.Length).TrimStart('/'));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws.
            return Player.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}
