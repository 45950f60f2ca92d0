// Stand-in for the Unity engine: GameObject (components, activation, lookup by name).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _asset;              // a prefab template: never awake, not in the scene
        internal bool _dontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _asset = Engine.MakingAsset;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            _transform.Attach(this);
            _components.Add(_transform);
            Engine.Track(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
        /// not defined in the project's tag list throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !_destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            if (_asset) return;
            if (!was && activeInHierarchy) Lifecycle.Activate(this);
            else if (was && !activeInHierarchy) Lifecycle.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) ? Lifecycle.EnsureRectTransform(this) : _transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            _components.Add(c);
            Placeholders.Defaults(c);
            if (Engine.Building) Placeholders.Fill(c);
            Lifecycle.Added(c);
            return c;
        }

        // Interface types work; a missing component is a real null.
        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }

        // Self and children depth-first; inactive objects only when asked for (templates count as active).
        IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && (!_activeSelf || (!_asset && !activeInHierarchy))) yield break;
            yield return this;
            foreach (Transform child in _transform)
                foreach (var g in child.gameObject.Walk(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) { var c = g.GetComponent(typeof(T)); if (c != null) return (T)(object)c; }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy || _asset) { var c = t.gameObject.GetComponent(typeof(T)); if (c != null) return (T)(object)c; }
            return default(T);
        }

        // Active scene objects only, as in Unity.
        public static GameObject Find(string name)
        {
            // A name containing '/' is compared literally against object names in this stub,
            // unlike Unity, which treats it as a path and walks down the hierarchy.
            return name == null ? null : Engine.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        // Calls the method (one argument or none) on every component of this object that has it.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            var any = false;
            foreach (var c in _components.ToArray())
                if (!(c is Transform) && Lifecycle.Call(c, methodName, value, true)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
