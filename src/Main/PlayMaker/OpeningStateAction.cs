using mg;
using UnityEngine;
using Main.DataSource;
using UniRx;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class OpeningStateAction : CreateObjectIfNotExistStateAction
{
    protected UIOpening _opening;

    public override void OnEnter()
    {
        GameObject go = _GetOrCreateGameObject();
        UIOpening opening = go.GetComponent<UIOpening>();
        // The state finishes only when the opening reports completion; the handler is removed on
        // exit, so a reused opening finishes only the current entry.
        opening.InvokeComplete += Finish;
        _opening = opening;
    }

    public override void OnExit()
    {
        if (_opening != null) {
            _opening.InvokeComplete -= Finish;
            _opening = null;
        }
    }
}
	
} // Main.PlayMaker
