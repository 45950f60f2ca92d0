/*
 * Destroys the target object on state entry, on exit, or both, as the two flags choose, and skips
 * an empty target. Only entry finishes the state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class DestroyOnStateAction : FsmStateAction
{
    public FsmGameObject target;
    public bool destroyOnEnter;
    public bool destroyOnExit;

    public override void OnEnter()
    {
        if (destroyOnEnter) {
            GameObject go = target.Value;
            if (null != go) {
                Object.Destroy(go);
            }
        }
        Finish();
    }

    public override void OnExit()
    {
        if (destroyOnExit) {
            GameObject go = target.Value;
            if (null != go) {
                Object.Destroy(go);
            }
        }
    }
}

} // Main.PlayMaker
