/*
 * Stores the GameObject that owns this state machine into storeGameObject, then finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class GetSelfStateAction : FsmStateAction
{
    public FsmGameObject storeGameObject;

    public override void OnEnter()
    {
        storeGameObject.Value = Fsm.GameObject;
        Finish();
    }
}

} // Main.PlayMaker
