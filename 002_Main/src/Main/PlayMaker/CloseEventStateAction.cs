using mg;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker
{
    public class CloseEventStateAction : FsmStateAction
    {
        public FsmGameObject target;
        public FsmEvent closeEvent;

        public override void OnEnter()
        {
            // Only the first IInvokeClose under target is used.
            IInvokeClose invoker = target.Value.GetComponentInChildren<IInvokeClose>();
            if (invoker == null) {
                Debug.LogWarning("* null IInvokeClose : " + target.Value.name);
                // With no invoker the state never finishes.
                return;
            }
            invoker.InvokeClose += () => {
                Fsm.Event(closeEvent);
            };
        }
    }
}
