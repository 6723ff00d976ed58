// Stands in for the Unity engine: Object.Instantiate, a copy of the hierarchy with inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    internal static class Copier
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Serialization.New(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var root = CopyTree(sourceGo, map);
            root.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component src && !(pair.Key is Transform))
                    CopyFields(src, pair.Value, map, 0);

            var t = root.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
                if (!worldStays && position == null)
                {
                    // local values kept as they were in the original
                }
                else if (position == null)
                {
                    t.position = sourceGo.transform.position;
                    t.rotation = sourceGo.transform.rotation;
                }
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;

            // Awake and OnEnable run on the copy once it is whole.
            if (root.activeInHierarchy) Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false)
            {
                tag = src.tag, layer = src.layer, isPlaceholder = src.isPlaceholder, placeholderDepth = src.placeholderDepth,
            };
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            map[src.transform] = go.transform;
            CopyFields(src.transform, go.transform, map, 0);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = Lifecycle.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) Player.Register(mb);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Lifecycle.Activate(c);
            foreach (var child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int nesting)
        {
            foreach (var f in Serialization.Fields(src.GetType()))
            {
                if (TryCopy(f.GetValue(src), map, nesting, out var value)) f.SetValue(dst, value);
            }
        }

        // Copies a serialized value: objects inside the copied hierarchy are remapped, lists and serializable classes copied.
        static bool TryCopy(object value, Dictionary<Object, Object> map, int nesting, out object copy)
        {
            copy = value;
            switch (value)
            {
                // A null field stays null in the copy. Unity's serializer would give a null field
                // of a serializable class a new default instance.
                case null:
                    return true;
                case Object obj:
                    if (map.TryGetValue(obj, out var mapped)) copy = mapped;
                    return true;
                case string _:
                    return true;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        if (TryCopy(array.GetValue(i), map, nesting + 1, out var item)) newArray.SetValue(item, i);
                    copy = newArray;
                    return true;
                case IList list:
                    var newList = (IList)Serialization.New(list.GetType());
                    foreach (var element in list)
                        if (TryCopy(element, map, nesting + 1, out var item)) newList.Add(item);
                    copy = newList;
                    return true;
            }
            if (value.GetType().IsValueType) return true;
            if (nesting > 7) return false;
            copy = Serialization.New(value.GetType());
            if (copy == null) return false;
            CopyFields(value, copy, map, nesting + 1);
            return true;
        }
    }
}
