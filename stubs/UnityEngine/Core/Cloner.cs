// Stand-in for the Unity engine: Instantiate — a deep copy of a GameObject hierarchy and of its components'
// serialized fields; references into the copied hierarchy point to the copies, other references are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Transform st) ((Transform)pair.Value).CopyFrom(st);
                else if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
            }

            if (parent != null)
            {
                root.transform._parent = parent;
                parent._children.Add(root.transform);
            }
            Lifecycle.Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform._children)
            {
                var cc = CopyTree(child.gameObject, map).transform;
                cc._parent = go.transform;
                go.transform._children.Add(cc);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
            dst.hideFlags = src.hideFlags;
            foreach (var f in Serializer.Fields(src.GetType()))
            {
                var v = Copy(f.GetValue(src), f.FieldType, map, 0, f.GetValue(dst));
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        // A custom object that the copy's constructor already made is filled in, not replaced (as Unity does), so its
        // fields that are not serialized keep their initial values.
        static object Copy(object v, Type type, Dictionary<Object, Object> map, int depth, object into = null)
        {
            // A null field of a custom serializable class stays null in the copy here, while
            // Unity's serializer keeps no such nulls and gives the copy a fresh instance of that
            // class.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (Serializer.IsPlain(t) || t.IsValueType) return v;
            if (depth > 10) return Skip;
            var e = Serializer.ElementType(t);
            if (e != null)
            {
                var src = (IList)v;
                var items = new List<object>();
                foreach (var item in src) { var c = Copy(item, e, map, depth + 1); items.Add(c == Skip ? null : c); }
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Serializer.New(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (!Serializer.IsCustom(t)) return Skip;
            var copy = into != null && into.GetType() == t ? into : Serializer.New(t);
            foreach (var f in Serializer.Fields(t))
            {
                var fv = Copy(f.GetValue(v), f.FieldType, map, depth + 1);
                if (fv != Skip) f.SetValue(copy, fv);
            }
            return copy;
        }
    }
}
