/*
 * Forwards the state's entry and exit to every IEnterAndExit component found on the state
 * machine's GameObject and its children, looking them up afresh on each call, then finishes.
 */
using mg;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class CallEnterAndExitStateAction : FsmStateAction
{
    public override void OnEnter()
    {
	IEnterAndExit[] impls = Fsm.GameObject.GetComponentsInChildren<IEnterAndExit>();
	for (int index = 0, count = impls.Length; index < count; index++) {
	    impls[index].OnEnter();
	}
	Finish();
    }

    public override void OnExit()
    {
	IEnterAndExit[] impls = Fsm.GameObject.GetComponentsInChildren<IEnterAndExit>();
	for (int index = 0, count = impls.Length; index < count; index++) {
	    impls[index].OnExit();
	}
	Finish();
    }
}

} // Main.PlayMaker
