/*
 * Finishes the state at once on entry and does nothing else.
 */
using UnityEngine;   
using HutongGames.PlayMaker;
        
public class LoopAlertStateAction : FsmStateAction
{   
    public override void OnEnter()
    {
        Finish();
    }
}
