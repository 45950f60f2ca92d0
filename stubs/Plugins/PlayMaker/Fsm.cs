// Stand-in for PlayMaker (HutongGames.PlayMaker): the state machine that a PlayMakerFSM runs. A state is an
// ordered list of actions; when every action has called Finish() the FSM sends FINISHED. Events are matched
// against the active state's transitions, then the global ones, and are handled one at a time in the order sent:
// an event sent while a state is being entered, updated or left waits until that call returns, and a matching
// one stops the entry of the state's remaining actions.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";

        readonly List<FsmState> _states = new List<FsmState>();
        readonly Dictionary<string, string> _globalTransitions = new Dictionary<string, string>();
        readonly Queue<string> _events = new Queue<string>();
        string _startState;
        bool _busy;
        bool _finishedSent;

        public Fsm(MonoBehaviour owner)
        {
            Owner = owner;
        }

        public MonoBehaviour Owner { get; private set; }
        public GameObject GameObject { get { return Owner.gameObject; } }
        public FsmVariables Variables { get; } = new FsmVariables();
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName { get { return ActiveState == null ? "" : ActiveState.Name; } }

        //--------------------------------------------------------------
        // building (stand-in only)
        //--------------------------------------------------------------

        /// <summary>
        /// Adds a state; the first one added is the start state unless SetStartState names another.
        /// FsmString/FsmGameObject fields left null on the actions get blank values, as PlayMaker's
        /// inspector gives them.
        /// </summary>
        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            if (GetState(name) != null) {
                throw new ArgumentException("FSM state already exists: " + name);
            }
            var state = new FsmState(name, actions);
            foreach (FsmStateAction action in actions) {
                action.Bind(this, state);
                foreach (FieldInfo field in action.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                    if (typeof(NamedVariable).IsAssignableFrom(field.FieldType) && field.GetValue(action) == null) {
                        field.SetValue(action, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
            _states.Add(state);
            return state;
        }

        public void AddGlobalTransition(string eventName, string toState)
        {
            _globalTransitions[eventName] = toState;
        }

        public void SetStartState(string name)
        {
            _startState = name;
        }

        public FsmState GetState(string name)
        {
            return _states.Find(s => s.Name == name);
        }

        //--------------------------------------------------------------
        // running
        //--------------------------------------------------------------

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) {
                Event(fsmEvent.Name);
            }
        }

        public void Event(string eventName)
        {
            // Events before the start or after the owner is destroyed go nowhere.
            if (eventName == null || ActiveState == null || Owner == null) {
                return;
            }
            _events.Enqueue(eventName);
            _Run(null);
        }

        internal void Start()
        {
            if (ActiveState != null || _states.Count == 0) {
                return;
            }
            _Run(_startState == null ? _states[0] : _Find(_startState));
        }

        internal void Update()
        {
            if (_busy || ActiveState == null) {
                return;
            }
            _busy = true;
            try {
                foreach (FsmStateAction action in ActiveState.Actions) {
                    if (action.Active && !action.Finished) {
                        action.OnUpdate();
                        if (_SwitchPending()) {
                            break;
                        }
                    }
                }
                _CheckFinished();
            }
            finally {
                _busy = false;
            }
            _Run(null);
        }

        /// <summary>Called by an active action's Finish().</summary>
        internal void ActionFinished()
        {
            if (!_busy) {
                _CheckFinished();
                _Run(null);
            }
        }

        void _Run(FsmState first)
        {
            if (_busy) {
                return;
            }
            _busy = true;
            try {
                if (first != null) {
                    _Switch(first);
                }
                while (_events.Count > 0) {
                    FsmState next = _Resolve(_events.Dequeue());
                    if (next != null) {
                        _Switch(next);
                    }
                }
            }
            finally {
                _busy = false;
            }
        }

        void _Switch(FsmState next)
        {
            FsmState previous = ActiveState;
            if (previous != null) {
                // OnExit for every action that was entered, finished or not.
                foreach (FsmStateAction action in previous.Actions) {
                    if (action.Active) {
                        action.Active = false;
                        action.OnExit();
                    }
                }
            }
            ActiveState = next;
            _finishedSent = false;
            Engine.Show("fsm " + GameObject.name, next.Name);
            foreach (FsmStateAction action in next.Actions) {
                action.Finished = false;
            }
            foreach (FsmStateAction action in next.Actions) {
                action.Active = true;
                action.OnEnter();
                if (_SwitchPending()) {
                    return;
                }
            }
            _CheckFinished();
        }

        void _CheckFinished()
        {
            if (_finishedSent || _events.Count > 0 || !Array.TrueForAll(ActiveState.Actions, a => a.Finished)) {
                return;
            }
            _finishedSent = true;
            _events.Enqueue(FinishedEvent);
        }

        /// <summary>
        /// Drops the queued events that the active state does not handle; true when the next one moves it.
        /// </summary>
        bool _SwitchPending()
        {
            while (_events.Count > 0) {
                if (_Resolve(_events.Peek()) != null) {
                    return true;
                }
                _events.Dequeue();
            }
            return false;
        }

        FsmState _Resolve(string eventName)
        {
            string to;
            if (!ActiveState.Transitions.TryGetValue(eventName, out to) && !_globalTransitions.TryGetValue(eventName, out to)) {
                return null;
            }
            return _Find(to);
        }

        FsmState _Find(string name)
        {
            FsmState state = GetState(name);
            if (state == null) {
                throw new InvalidOperationException("FSM on " + GameObject.name + " has no state " + name);
            }
            return state;
        }
    }

    public class FsmState
    {
        internal FsmState(string name, FsmStateAction[] actions)
        {
            Name = name;
            Actions = actions;
        }

        public string Name { get; private set; }
        public FsmStateAction[] Actions { get; private set; }
        public Dictionary<string, string> Transitions { get; } = new Dictionary<string, string>();

        /// <summary>Adds the transition eventName → toState (stand-in builder).</summary>
        public FsmState On(string eventName, string toState)
        {
            Transitions[eventName] = toState;
            return this;
        }
    }
}
