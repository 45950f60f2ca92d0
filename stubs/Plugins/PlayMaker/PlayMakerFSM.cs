// Stand-in for PlayMaker: the PlayMakerFSM component (global namespace). It enters its FSM's start state on Start
// and runs the active state's OnUpdate each Update. The AddState/AddGlobalTransition/SetStartState builders are
// stand-in only: the start program builds the graphs with them in place of PlayMaker's saved assets.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    Fsm _fsm;

    public Fsm Fsm { get { return _fsm ?? (_fsm = new Fsm(this)); } }
    public FsmVariables FsmVariables { get { return Fsm.Variables; } }
    public string ActiveStateName { get { return Fsm.ActiveStateName; } }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    public FsmState AddState(string name, params FsmStateAction[] actions)
    {
        return Fsm.AddState(name, actions);
    }

    public void AddGlobalTransition(string eventName, string toState)
    {
        Fsm.AddGlobalTransition(eventName, toState);
    }

    public void SetStartState(string name)
    {
        Fsm.SetStartState(name);
    }

    void Start()
    {
        Fsm.Start();
    }

    void Update()
    {
        Fsm.Update();
    }
}
