// Stand-in for the Unity engine: which fields Unity's serializer sees (used by Instantiate, the placeholders
// and JsonUtility): public or [SerializeField] instance fields, not [NonSerialized] or readonly, from the base
// class down, of a serializable type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, bool), FieldInfo[]> _fields = new Dictionary<(Type, bool), FieldInfo[]>();

        // The engine's own stand-ins (this assembly and Plugins) keep their state in private fields: all of those count.
        internal static bool IsStandIn(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return n == "UnityEngine" || n == "Plugins";
        }

        internal static FieldInfo[] Fields(Type type) { return Fields(type, IsStandIn(type)); }
        internal static FieldInfo[] Fields(Type type, bool allPrivate)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue((type, allPrivate), out var found)) return found;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                     && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Exception); t = t.BaseType)
                    chain.Insert(0, t);
                found = chain.SelectMany(t => t.GetFields(Declared))
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.Name.Contains("k__BackingField")
                                && (f.IsPublic || allPrivate || f.IsDefined(typeof(SerializeField), false))
                                && IsSerializable(f.FieldType, true))
                    .ToArray();
                _fields[(type, allPrivate)] = found;
                return found;
            }
        }

        internal static bool IsPlain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal); }
        internal static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }
        // A [Serializable] class or struct of the game's own (not a framework collection).
        internal static bool IsCustom(Type t)
        {
            return !IsPlain(t) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !t.IsGenericTypeDefinition && ElementType(t) == null;
        }
        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (IsPlain(t) || typeof(Object).IsAssignableFrom(t) || IsCustom(t)) return true;
            var e = ElementType(t);
            return allowCollection && e != null && IsSerializable(e, false);
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        // Unity's serializer has no null for strings, collections and custom classes of serialized fields.
        internal static void FillDefaults(object o, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType(), false))
            {
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v != null) { if (IsCustom(t) && !t.IsValueType) FillDefaults(v, depth + 1); continue; }
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (ElementType(t) != null) f.SetValue(o, New(t));
                else if (IsCustom(t)) { var n = New(t); FillDefaults(n, depth + 1); f.SetValue(o, n); }
            }
        }
    }
}
