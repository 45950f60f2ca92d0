/*
 * Sets the target object's active flag on state entry and again on exit, each step gated by its
 * own flag. The target is captured on entry, so exit acts on that object even if the variable
 * changes. When the variable is empty, an object captured on an earlier entry is kept.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class SetActiveStateAction : FsmStateAction
{
    public FsmGameObject gameObject;
    public bool setOnEnter;
    public bool activeOnEnter;
    public bool setOnExit;
    public bool activeOnExit;

    protected bool _defaultActive;
    protected GameObject _gameObject;

    public override void OnEnter()
    {
        if (null != gameObject.Value) {
            _gameObject = gameObject.Value;
            _defaultActive = _gameObject.activeSelf;
        }
        // 初期化
        if (setOnEnter && (null != _gameObject)) {
            _gameObject.SetActive(activeOnEnter);
        }
        Finish();
    }

    public override void OnExit() 
    {
        if (setOnExit && (null != _gameObject)) {
            _gameObject.SetActive(activeOnExit);
        }
    }
}

} // Main.PlayMaker
