/*
 * Reads the UICanvas component on the given canvas object and stores its container's GameObject
 * into storeGameObject, then finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class GetUICanvasContainerStateAction : FsmStateAction
{
    public FsmGameObject canvas;
    public FsmGameObject storeGameObject;

    public override void OnEnter()
    {
        storeGameObject.Value = canvas.Value.GetComponent<UICanvas>().container.gameObject;
        Finish();
    }
}

} // Main.PlayMaker
