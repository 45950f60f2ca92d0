// Stand-in for the Unity engine: Animator, AnimatorStateInfo and RuntimeAnimatorController.
// The animator runs one layer ("Base Layer") of the controller's states; it is evaluated after the scripts' Update, as
// Unity's animation update is, so a trigger set in Update moves the state in the same frame but after that Update.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The controller asset's graph, given by the start (stand-in only members): states with a length in seconds, the
    // state that follows when one ends (none: it loops), the animation event sent at each end; transitions from a state
    // (or from any, when from is null) taken when a trigger is set, optionally only while an int parameter has a value.
    public class RuntimeAnimatorController : Object
    {
        public class State { public string name; public float length = 1f; public string next; public string eventName; }
        public class Transition { public string from; public string trigger; public string to; public string intParameter; public int intValue; }

        internal readonly List<State> _states = new List<State>();
        internal readonly List<Transition> _transitions = new List<Transition>();

        // The first state added is the default one.
        public RuntimeAnimatorController AddState(string name, float length, string next = null, string eventName = null)
        {
            _states.Add(new State { name = name, length = length, next = next, eventName = eventName });
            return this;
        }

        public RuntimeAnimatorController AddTransition(string from, string trigger, string to, string intParameter = null, int intValue = 0)
        {
            _transitions.Add(new Transition { from = from, trigger = trigger, to = to, intParameter = intParameter, intValue = intValue });
            return this;
        }

        internal State Find(string name) { return _states.Find(s => s.name == name); }
    }

    public struct AnimatorStateInfo
    {
        readonly string _name;

        internal AnimatorStateInfo(string name, float normalizedTime, float length) { _name = name; this.normalizedTime = normalizedTime; this.length = length; }
        public float normalizedTime { get; }
        public float length { get; }
        // The state's name, or its full path "Base Layer.Name".
        public bool IsName(string name) { return _name != null && (name == _name || name == "Base Layer." + _name); }
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController _controller;
        [NonSerialized] Dictionary<string, int> _ints;
        [NonSerialized] HashSet<string> _triggers;
        [NonSerialized] RuntimeAnimatorController.State _state;
        [NonSerialized] float _time;

        Dictionary<string, int> Ints { get { return _ints ?? (_ints = new Dictionary<string, int>()); } }
        HashSet<string> Triggers { get { return _triggers ?? (_triggers = new HashSet<string>()); } }

        public RuntimeAnimatorController runtimeAnimatorController { get { return _controller; } set { _controller = value; _state = null; } }

        public void SetInteger(string name, int value) { Ints[name] = value; }
        public void SetTrigger(string name) { Triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Current;
            return s == null ? default(AnimatorStateInfo) : new AnimatorStateInfo(s.name, s.length > 0f ? _time / s.length : 1f, s.length);
        }

        RuntimeAnimatorController.State Current
        {
            get
            {
                if (_state == null && _controller != null && _controller._states.Count > 0) Enter(_controller._states[0]);
                return _state;
            }
        }

        void Enter(RuntimeAnimatorController.State state) { _state = state; _time = 0f; }

        // Disabling resets the animator: it starts again from the default state with cleared parameters.
        void OnDisable()
        {
            _state = null;
            _ints?.Clear();
            _triggers?.Clear();
        }

        void LateUpdate()
        {
            var s = Current;
            if (s == null) return;
            foreach (var t in _controller._transitions)
            {
                if ((t.from != null && t.from != s.name) || !Triggers.Contains(t.trigger)) continue;
                if (t.intParameter != null && (!Ints.TryGetValue(t.intParameter, out var v) || v != t.intValue)) continue;
                Triggers.Remove(t.trigger);
                Enter(_controller.Find(t.to));
                return;
            }
            var before = _time;
            _time += Time.deltaTime;
            if (s.length <= 0f || (int)(before / s.length) == (int)(_time / s.length)) return;
            if (s.eventName != null) gameObject.SendMessage(s.eventName, SendMessageOptions.RequireReceiver);
            if (s.next != null) Enter(_controller.Find(s.next));
        }
    }
}
