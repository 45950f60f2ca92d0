/*
 * Gets or creates the stored loading indicator through the base class and sets whether it blocks
 * the screen, then finishes.
 */
using mg;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class CreateLoadingIfNotExistStateAction : CreateObjectIfNotExistStateAction
{
    public bool blockScreen;

    public override void OnEnter()
    {
        UILoadingIndicator indicator = _GetOrCreateGameObject().GetComponent<UILoadingIndicator>();
        indicator.blockScreen = blockScreen;
        Finish();
    }
}

} // Main.PlayMaker
