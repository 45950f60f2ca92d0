/*
 * Shows an alert dialog titled from a PlayMaker string and routes the user's answer back to the
 * state machine. The positive button fires positiveEvent, or just finishes the state when none is
 * set. A negative button is added only when negativeEvent is set.
 */
using mg;
using fentedor.Dialog;
using UnityEngine;
using Main.DataSource;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class AlertDialogStateAction : FsmStateAction
{
    public FsmString title;
    public FsmEvent positiveEvent;
    public FsmEvent negativeEvent;

    public override void OnEnter()
    {
        AlertDialog.AlertDialogBuilder builder = AlertDialog.Builder()
            .Title(title.Value)
            .Positive(() => {
                Debug.Log("* POSITIVE");
                if (positiveEvent != null) {
                    Fsm.Event(positiveEvent);
                }
                else {
                    Finish();
                }
            });
        if (negativeEvent != null) {
            builder.Negative(() => {
                Debug.Log("* NEGATIVE");
                Fsm.Event(negativeEvent);
            });
        }
        builder.Build();
    }
}

} // Main.PlayMaker
