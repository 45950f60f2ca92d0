/*
 * Connects the title screen box's start, news and coupon callbacks to the START, NEWS and COUPON
 * events. The state finishes at once, but the handlers stay attached until OnExit removes them.
 * Taps made while the state is current therefore move the state machine on.
 */
using mg;
using UnityEngine;
using Main.DataSource;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
public class TitleIdleStateAction : FsmStateAction
{
    public FsmGameObject uiTitleIdleBox;
    protected UITitleIdleBox _titleIdleBox;

    public override void OnEnter()
    {
        UITitleIdleBox box = uiTitleIdleBox.Value.GetComponent<UITitleIdleBox>();
        box.InvokeStart += _InvokeStart;
        box.InvokeNews += _InvokeNews;
        box.InvokeCoupon += _InvokeCoupon;

        _titleIdleBox = box;

        Finish();
    }

    protected void _InvokeStart()
    {
        Fsm.Event("START");
    }

    protected void _InvokeNews()
    {
        Fsm.Event("NEWS");
    }

    protected void _InvokeCoupon()
    {
        Fsm.Event("COUPON");
    }

    public override void OnExit() 
    {
        if (null != _titleIdleBox) {
            UITitleIdleBox box = _titleIdleBox;
            box.InvokeStart -= _InvokeStart;
            box.InvokeNews -= _InvokeNews;
            box.InvokeCoupon -= _InvokeCoupon;
        }
        _titleIdleBox = null;
    }
}

} // Main.PlayMaker
