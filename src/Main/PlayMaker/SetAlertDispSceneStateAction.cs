/*
 * Saves the scene name set on this action into AlertSceneStore on entry, then finishes at once.
 */
using mg;
using UnityEngine;
using UnityEngine.SceneManagement;
using Main.DataSource;
using UniRx;


namespace Main.PlayMaker
{
    public class SetAlertDispSceneStateAction : HutongGames.PlayMaker.FsmStateAction
    {   
        public string sceneName;
        public override void OnEnter()
        {
            new AlertSceneStore().Save(sceneName);
            Finish();
        }
    }
}
