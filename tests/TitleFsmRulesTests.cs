using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The state-machine rules the title flow rests on (FINISHED, OnExit, events from OnEnter, stale calls, globals).</summary>
    public class TitleFsmRulesTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();
        readonly List<string> _log = new List<string>();

        public void Dispose() { _w.Dispose(); }

        class Probe : FsmStateAction
        {
            public string name, send;
            public bool finish;
            public List<string> log;

            public override void OnEnter()
            {
                log.Add(name + ".enter");
                if (send != null) Fsm.Event(send);
                if (finish) Finish();
            }

            public override void OnExit() { log.Add(name + ".exit"); }
        }

        Probe P(string name, bool finish = false, string send = null) => new Probe { name = name, finish = finish, send = send, log = _log };

        PlayMakerFSM Fsm()
        {
            var fsm = new GameObject("F", typeof(PlayMakerFSM)).GetComponent<PlayMakerFSM>();
            fsm.AddGlobalTransition("GLOBAL", "G");
            fsm.AddState("G", P("g"));
            return fsm;
        }

        [Fact]
        public void FinishedWaitsForEveryActionAndEveryActionIsExited()
        {
            var fsm = Fsm();
            Probe a1 = P("a1", finish: true), a2 = P("a2");
            fsm.AddState("A", a1, a2).On("FINISHED", "B");
            fsm.AddState("B", P("b"));
            fsm.SetStartState("A");
            Engine.Frame();
            Assert.Equal("A", fsm.ActiveStateName);
            a2.Finish();
            Assert.Equal("B", fsm.ActiveStateName);
            Assert.Equal(new[] { "a1.enter", "a2.enter", "a1.exit", "a2.exit", "b.enter" }, _log);

            a2.Finish();
            fsm.Fsm.Event((FsmEvent)null);
            fsm.Fsm.Event("UNKNOWN");
            Assert.Equal("B", fsm.ActiveStateName);
            fsm.Fsm.Event("GLOBAL");
            Assert.Equal("G", fsm.ActiveStateName);
        }

        [Fact]
        public void AnEventSentInOnEnterSwitchesAfterThatCallAndSkipsTheRestOfTheState()
        {
            var fsm = Fsm();
            fsm.AddState("A", P("a1", send: "GO"), P("a2")).On("GO", "B");
            fsm.AddState("B", P("b", send: "NOT_HERE", finish: true)).On("FINISHED", "A2");
            fsm.AddState("A2", P("c"));
            fsm.SetStartState("A");
            Engine.Frame();
            Assert.Equal("A2", fsm.ActiveStateName);
            Assert.Equal(new[] { "a1.enter", "a1.exit", "b.enter", "b.exit", "c.enter" }, _log);
        }
    }
}
