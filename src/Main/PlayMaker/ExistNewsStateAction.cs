/*
 * Branches on whether there is news. It sends FalseEvent when the user has no login data or the
 * login reports no news, and TrueEvent otherwise. The state leaves by event rather than by
 * finishing.
 */
using UnityEngine;
using Main.DataSource;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class ExistNewsStateAction : FsmStateAction
{
    public FsmEvent TrueEvent;
    public FsmEvent FalseEvent;

    public override void OnEnter()
    {
        LoginModel login = App.instance.user.login;
        if (login == null) {
            Debug.Log("* ログインしていません");
            Fsm.Event(FalseEvent);
            return;
        }
        if (!login.news) {
            Debug.Log("* ニュースがありません");
            Fsm.Event(FalseEvent);
            return;
        }
        Fsm.Event(TrueEvent);
    }
}

} // Main.PlayMaker
