/*
 * Turns a close notification from an IInvokeClose component under the target into closeEvent on
 * this state machine. The handler is attached on entry and detached on exit. If no such component
 * exists, it logs a warning and the state does not finish on its own.
 */
using mg;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker
{
    public class CloseEventStateAction : FsmStateAction
    {
        public FsmGameObject target;
        public FsmEvent closeEvent;

        protected IInvokeClose _invoker;

        public override void OnEnter()
        {
            IInvokeClose invoker = target.Value.GetComponentInChildren<IInvokeClose>();
            if (invoker == null) {
                Debug.LogWarning("* null IInvokeClose : " + target.Value.name);
                return;
            }
            // Removed again on exit, so a target that lives on fires the event once per entry.
            invoker.InvokeClose += _OnClose;
            _invoker = invoker;
        }

        public override void OnExit()
        {
            if (_invoker != null) {
                _invoker.InvokeClose -= _OnClose;
                _invoker = null;
            }
        }

        protected void _OnClose()
        {
            Fsm.Event(closeEvent);
        }
    }
}
