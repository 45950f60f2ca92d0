// Stand-in for PlayMaker (HutongGames.PlayMaker): the base of every state action. OnEnter runs when its state is
// entered, OnUpdate each frame until it finishes, OnExit when the state is left (for every entered action).
// Finish() from an action whose state is no longer active does nothing.
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; private set; }
        public FsmState State { get; private set; }
        public GameObject Owner { get { return Fsm.GameObject; } }
        /// <summary>True from just before OnEnter until just before OnExit.</summary>
        public bool Active { get; internal set; }
        public bool Finished { get; internal set; }

        internal void Bind(Fsm fsm, FsmState state)
        {
            Fsm = fsm;
            State = state;
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        public void Finish()
        {
            if (!Active || Finished) {
                return;
            }
            Finished = true;
            Fsm.ActionFinished();
        }

        /// <summary>Runs the coroutine on the FSM's owner.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Fsm.Owner.StartCoroutine(routine);
        }
    }
}
