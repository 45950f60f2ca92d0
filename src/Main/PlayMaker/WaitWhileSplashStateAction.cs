/*
 * Polls every frame and finishes the state once Unity's splash screen reports it has finished.
 */
using UnityEngine;
using UnityEngine.Rendering;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class WaitWhileSplashStateAction : FsmStateAction
{
    public float waitForUnityEditor;

    protected float _time;

    public override void OnUpdate()
    {
        if (SplashScreen.isFinished) {
            Finish();
        }
    }
}

} // Main.PlayMaker
