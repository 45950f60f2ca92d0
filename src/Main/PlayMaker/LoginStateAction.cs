/*
 * Either logs the user out and finishes, or runs the login use case asynchronously. A successful
 * result finishes the state. An error, cast to ResponseError, shows its title and text in a dialog
 * whose button sends errorEvent.
 */
using mg;
using fentedor.Dialog;
using UnityEngine;
using Main.DataSource;
using UniRx;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class LoginStateAction : FsmStateAction
{
    public bool logout;
    public FsmEvent errorEvent;

    public override void OnEnter()
    {
        if(logout){
            new LogoutUseCase().Execute();
            Finish();
            return;
        }

        new LoginUseCase().Execute().Subscribe(o =>
            {
                Finish();
            }, e => 
            {
                ResponseError error = (ResponseError)e;
                AlertDialog.Builder().Title(error.title).Message(error.text)
                    .Positive(() => {
                        Fsm.Event(errorEvent);
                    })
                    .Build();
            });
    }
}

} // Main.PlayMaker
