// Stand-in for PlayMaker (HutongGames.PlayMaker): events and the named variables an FSM shares among its actions.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        static readonly Dictionary<string, FsmEvent> _events = new Dictionary<string, FsmEvent>();

        FsmEvent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>The one event of that name.</summary>
        public static FsmEvent GetFsmEvent(string name)
        {
            lock (_events) {
                FsmEvent fsmEvent;
                if (!_events.TryGetValue(name, out fsmEvent)) {
                    fsmEvent = new FsmEvent(name);
                    _events.Add(name, fsmEvent);
                }
                return fsmEvent;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public abstract class NamedVariable
    {
        public string Name { get; set; }
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; }

        public static implicit operator FsmString(string value)
        {
            return new FsmString { Value = value };
        }
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }
    }

    public class FsmVariables
    {
        readonly Dictionary<string, NamedVariable> _variables = new Dictionary<string, NamedVariable>();

        /// <summary>The string variable of that name, or null.</summary>
        public FsmString GetFsmString(string name)
        {
            return _Get(name) as FsmString;
        }

        /// <summary>The GameObject variable of that name, or null.</summary>
        public FsmGameObject GetFsmGameObject(string name)
        {
            return _Get(name) as FsmGameObject;
        }

        /// <summary>Adds a string variable (stand-in builder); an existing one of that name is returned as is.</summary>
        public FsmString AddString(string name, string value)
        {
            return GetFsmString(name) ?? _Add(new FsmString { Name = name, Value = value });
        }

        /// <summary>Adds an empty GameObject variable (stand-in builder); an existing one is returned as is.</summary>
        public FsmGameObject AddGameObject(string name)
        {
            return GetFsmGameObject(name) ?? _Add(new FsmGameObject { Name = name });
        }

        NamedVariable _Get(string name)
        {
            NamedVariable variable;
            _variables.TryGetValue(name, out variable);
            return variable;
        }

        T _Add<T>(T variable) where T : NamedVariable
        {
            _variables[variable.Name] = variable;
            return variable;
        }
    }
}
