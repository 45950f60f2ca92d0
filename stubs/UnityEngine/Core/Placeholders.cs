// Stand-in for the Unity engine: what a scene or prefab would have held. While the start program builds
// (Engine.Building), each empty serialized reference of a new component gets a blank placeholder: a field named
// like *Prefab becomes an inert template carrying that component, any other component or GameObject field a
// child object (named like the field, without leading '_'), art fields blank assets.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static readonly List<Type> _making = new List<Type>();

        // Unity-null strings/collections/custom classes get their defaults on every new game component.
        internal static void Defaults(Component c)
        {
            if (!Serializer.IsStandIn(c.GetType()) && c.GetType().Assembly.GetName().Name != "UniRx") Serializer.FillDefaults(c, 0);
        }

        internal static void Fill(Component c)
        {
            var type = c.GetType();
            if (Serializer.IsStandIn(type) || type.Assembly.GetName().Name == "UniRx" || _making.Count > 12) return;
            _making.Add(type);
            try
            {
                foreach (var f in Serializer.Fields(type, false))
                {
                    var ft = f.FieldType;
                    if (!typeof(Object).IsAssignableFrom(ft) || f.GetValue(c) as Object != null) continue;
                    var name = f.Name.TrimStart('_');
                    object value = null;
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                    {
                        var component = ft == typeof(GameObject) || ft == typeof(Transform) ? null : ft;
                        if (component != null && (component.IsAbstract || _making.Contains(component))) continue;
                        GameObject go;
                        if (f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase)) go = Engine.MakeAsset(name, component);
                        else
                        {
                            go = component == null ? new GameObject(name) : new GameObject(name, component);
                            go.transform.SetParent(c.transform, false);
                        }
                        value = ft == typeof(GameObject) ? go : (object)go.GetComponent(ft);
                    }
                    else value = BlankAsset(ft, name);
                    if (value != null) f.SetValue(c, value);
                }
            }
            finally { _making.Remove(type); }
        }

        // A blank image, sound or texture (the app's art is not shipped).
        internal static Object BlankAsset(Type type, string name)
        {
            Object o = null;
            if (type == typeof(Sprite)) o = new Sprite();
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(2, 2);
            if (o != null) o.name = name;
            return o;
        }
    }
}
