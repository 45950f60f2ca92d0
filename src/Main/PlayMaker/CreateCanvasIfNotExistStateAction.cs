/*
 * Gets or creates the stored canvas object through the base class, then sets its Canvas sorting
 * order before finishing.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class CreateCanvasIfNotExistStateAction : CreateObjectIfNotExistStateAction
{
    public int sortingOrder;

    public override void OnEnter()
    {
        Canvas canvas = _GetOrCreateGameObject().GetComponent<Canvas>();
        canvas.sortingOrder = sortingOrder;
        Finish();
    }
}

} // Main.PlayMaker
