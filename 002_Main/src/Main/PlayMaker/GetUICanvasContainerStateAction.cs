using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class GetUICanvasContainerStateAction : FsmStateAction
{
    public FsmGameObject canvas;
    public FsmGameObject storeGameObject;

    public override void OnEnter()
    {
        GameObject go0 = canvas.Value;
        // Canvas is required to be set and to carry a UICanvas. Otherwise this throws.
        GameObject go = go0.GetComponent<UICanvas>().container.gameObject;
        storeGameObject.Value = go;
        Finish();
    }
}

} // Main.PlayMaker
