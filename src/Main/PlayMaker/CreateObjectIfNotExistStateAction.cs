/*
 * Instantiates the prefab only when storeGameObject is empty, stores it there and parents it when
 * a parent is set. Subclasses reuse _GetOrCreateGameObject to configure the object.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class CreateObjectIfNotExistStateAction : FsmStateAction
{
    public GameObject prefab;
    public FsmGameObject storeGameObject;
    public FsmGameObject parent;
    public bool worldPositionStays;

    public override void OnEnter()
    {
	_GetOrCreateGameObject();
	Finish();
    }

    protected GameObject _GetOrCreateGameObject()
    {
	GameObject go = storeGameObject.Value;
	// A stored object is returned as is, without reparenting.
	if (null == go) {
	    go = Object.Instantiate(prefab);
	    storeGameObject.Value = go;
	    if (null != parent.Value) {
		go.transform.SetParent(parent.Value.transform, worldPositionStays);
	    }
	}
	return go;
    }
}

} // Main.PlayMaker
