/*
 * Stores 1 in StartUpStore on entering the state and finishes at once.
 */
using mg;
using UnityEngine;
using UnityEngine.SceneManagement;
using Main.DataSource;
using UniRx;


namespace Main.PlayMaker
{
    public class StartUpStateAction : HutongGames.PlayMaker.FsmStateAction
    {
        public override void OnEnter()
        {
            new StartUpStore().Save(1);
            Finish();
        }
    }
}
