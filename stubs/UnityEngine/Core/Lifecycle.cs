// Stand-in for the Unity engine: the messages (Awake, OnEnable, Start, Update, ...) sent by name to components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method of that name with that many parameters (private ones of base classes too).
        static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            lock (_methods)
            {
                if (_methods.TryGetValue(key, out var found)) return found;
                for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                {
                    found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount);
                    if (found != null) break;
                }
                _methods[key] = found;
                return found;
            }
        }

        // Calls a message (with an argument: a one-parameter method, else one without); exceptions are logged and
        // swallowed, as in Unity. Returns whether the method exists.
        internal static bool Call(Component c, string name, object arg = null, bool withArg = false)
        {
            var m = (withArg ? Find(c.GetType(), name, 1) : null) ?? Find(c.GetType(), name, 0);
            if (m == null) return false;
            var n = m.GetParameters().Length;
            try
            {
                var result = m.Invoke(c, n == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    Coroutines.Start(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static bool Live(Component c) { return !c._destroyed && !(c is Transform); }

        // Awake then OnEnable for every component of an active hierarchy that has not had them yet.
        internal static void Activate(GameObject go)
        {
            if (go._asset || Engine.Building || !go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray())
            {
                if (!Live(c) || !go.activeInHierarchy) continue;
                if (!c._awoken) { c._awoken = true; Call(c, "Awake"); }
                if (!c._destroyed && c.IsEnabled && !c._enabledCalled && go.activeInHierarchy) { c._enabledCalled = true; Call(c, "OnEnable"); }
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, null);
                if (Live(c) && c._enabledCalled) { c._enabledCalled = false; Call(c, "OnDisable"); }
            }
            foreach (var child in go.transform._children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void Added(Component c)
        {
            var go = c.gameObject;
            if (go._asset || Engine.Building || !go.activeInHierarchy) return;
            c._awoken = true;
            Call(c, "Awake");
            if (!c._destroyed && c.IsEnabled && go.activeInHierarchy) { c._enabledCalled = true; Call(c, "OnEnable"); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var go = b.gameObject;
            if (go == null || go._asset || !b._awoken || !go.activeInHierarchy) return;
            if (b.enabled && !b._enabledCalled) { b._enabledCalled = true; Call(b, "OnEnable"); }
            else if (!b.enabled && b._enabledCalled) { b._enabledCalled = false; Call(b, "OnDisable"); }
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            if (go._asset) return;
            var now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        // A RectTransform replaces the plain Transform (UI components require it).
        internal static RectTransform EnsureRectTransform(GameObject go)
        {
            if (go._transform is RectTransform r) return r;
            var old = go._transform;
            r = new RectTransform();
            r.Attach(go);
            r.CopyFrom(old);
            r._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = r;
            r._children.AddRange(old._children);
            foreach (var child in old._children) child._parent = r;
            old._children.Clear();
            old._destroyed = true;
            go._components[go._components.IndexOf(old)] = r;
            go._transform = r;
            return r;
        }

        // Start for components that became active and enabled; then the per-frame message for started ones.
        internal static void RunStarts()
        {
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray())
                    if (Live(c) && c._awoken && !c._started && c.IsEnabled && go.activeInHierarchy)
                    {
                        c._started = true;
                        Call(c, "Start");
                    }
            }
        }

        internal static void Send(string message)
        {
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray())
                    if (Live(c) && c._started && c.IsEnabled && go.activeInHierarchy) Call(c, message);
            }
        }

        // OnApplicationPause / OnApplicationQuit go to every active component.
        internal static void Broadcast(string message, object arg, bool withArg)
        {
            foreach (var go in Engine.Objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go._components.ToArray())
                        if (Live(c) && c._awoken) Call(c, message, arg, withArg);
        }

        // OnDisable and OnDestroy, then the object is gone (Unity-null).
        internal static void Destroy(Component c)
        {
            // OnDisable, OnDestroy and the removal all run at once when this is called, whereas
            // Unity's Object.Destroy defers the actual destruction until after the current update
            // loop.
            if (c._destroyed) return;
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, null); }
            if (c._enabledCalled) { c._enabledCalled = false; Call(c, "OnDisable"); }
            if (c._awoken) Call(c, "OnDestroy");
            c._destroyed = true;
            c.gameObject?._components.Remove(c);
        }

        internal static void Destroy(GameObject go)
        {
            if (go._destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            Untrack(go); // a dying object is no longer found (FindObjectOfType in OnDestroy)
            DestroyTree(go);
            go.transform._parent?._children.Remove(go.transform);
            go.transform._parent = null;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb) { Coroutines.Stop(mb, null); }
                if (Live(c) && c._awoken) Call(c, "OnDestroy");
            }
            foreach (var child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go._components) c._destroyed = true;
            go._destroyed = true;
        }

        static void Untrack(GameObject go)
        {
            Engine.Untrack(go);
            foreach (var child in go.transform._children) Untrack(child.gameObject);
        }
    }
}
