/*
 * Sends the LOGIN event when the user has no login data yet; otherwise the state simply finishes.
 */
using UnityEngine;
using Main.DataSource;
using HutongGames.PlayMaker;
namespace Main.PlayMaker {
public class CheckLoginStateAction : FsmStateAction
{
    public override void OnEnter()
    {
        UserModel user = App.instance.user;
        if (user.login == null) {
            Fsm.Event("LOGIN");
        }
        else {
            Finish();
        }
    }
}

} // Main.PlayMaker
