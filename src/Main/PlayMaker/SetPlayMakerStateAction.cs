/*
 * PlayMaker action that hands the FSM to every ISetPlayMaker component under the FSM's GameObject
 * when its state is entered, then finishes at once. On exit it clears the FSM from those same
 * components.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Main.PlayMaker
{
    public class SetPlayMakerStateAction : FsmStateAction
    {
        protected ISetPlayMaker[] _array;

        public override void OnEnter()
        {
            var ls = Fsm.GameObject.GetComponentsInChildren<ISetPlayMaker>();
            for(int i = 0, max = ls.Length; i < max; ++ i){
                ls[i].SetPlayMaker(Fsm);
            }
            // Stored so OnExit clears exactly these components; OnExit relies on OnEnter having
            // run first.
            _array = ls;
            Finish();
        }

        public override void OnExit()
        {
            var ls = _array;
            for(int i = 0, max = ls.Length; i < max; ++ i){
                var o = ls[i];
                if(null != o){
                    o.SetPlayMaker(null);
                }
            }
            _array = null;
        }
    }
}
