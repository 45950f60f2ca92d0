/*
 * Sends FalseEvent when the user's main agent id is null or empty and TrueEvent otherwise. The
 * state leaves by event, not by finishing.
 */
using UnityEngine;
using Main.DataSource;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class HasMainAgentIdStateAction : FsmStateAction
{
    public FsmEvent TrueEvent;
    public FsmEvent FalseEvent;

    public override void OnEnter()
    {
        UserModel user = App.instance.user;
        if (string.IsNullOrEmpty(user.mainAgentId)) {
            Fsm.Event(FalseEvent);
        }
        else {
            Fsm.Event(TrueEvent);
        }
    }
}

} // Main.PlayMaker
