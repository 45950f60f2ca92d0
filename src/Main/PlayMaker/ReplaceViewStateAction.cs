/*
 * Swaps the visible view. It deactivates the current view unless that view is the replacement,
 * then activates the replacement and records it as current. An empty replacement still hides the
 * current view but leaves the record unchanged.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
    public class ReplaceViewStateAction : FsmStateAction {

        public FsmGameObject currentViewGameObject;
        public FsmGameObject replaceViewGameObject;
       
        public override void OnEnter() {
            GameObject current = currentViewGameObject.Value;
             GameObject replace = replaceViewGameObject.Value;
            if ((current != null) && (current != replace)) {
                current.SetActive(false);
            }
            if (replace != null) {
                replace.SetActive(true);
                currentViewGameObject.Value = replaceViewGameObject.Value;
            }              
            Finish();
        }
    }

} // Main.PlayMaker
