using mg;
using UnityEngine;
using Main.DataSource;
using UniRx;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class OpeningStateAction : CreateObjectIfNotExistStateAction
{
    public override void OnEnter()
    {
        GameObject go = _GetOrCreateGameObject();
        UIOpening opening = go.GetComponent<UIOpening>();
        // The state finishes only when the opening reports completion.
        opening.InvokeComplete += () => {
            Finish();
        };
    }
}
	
} // Main.PlayMaker
