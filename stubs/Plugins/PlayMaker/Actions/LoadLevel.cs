// Stand-in for PlayMaker's stock action LoadLevel (HutongGames.PlayMaker.Actions): loads a scene by name and
// finishes.
using UnityEngine.SceneManagement;

namespace HutongGames.PlayMaker.Actions
{
    public class LoadLevel : FsmStateAction
    {
        public FsmString levelName;

        public override void OnEnter()
        {
            SceneManager.LoadScene(levelName.Value);
            Finish();
        }
    }
}
