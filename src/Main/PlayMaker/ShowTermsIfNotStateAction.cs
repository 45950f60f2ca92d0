/*
 * Shows the terms view unless the user has already agreed. After agreement, whether earlier or
 * now, it runs ReproSettings.Setup. A new agreement is also tracked and sent through
 * AgreeTermsUseCase, whose result finishes the state. The view is destroyed on exit.
 */
using mg;
using UnityEngine;
using UniRx;
using HutongGames.PlayMaker;

namespace Main.PlayMaker {
    public class ShowTermsIfNotStateAction : FsmStateAction
    {
        public TermsView prefab;
        public FsmGameObject parent;

        protected TermsView _termsView;

        public override void OnEnter()
        {
            var user = App.instance.user;
            if (user.agreeTerms) {
                Debug.Log("* 利用規約同意済み");
                ReproSettings.Setup();
                Finish();
                return;
            }
            var view = Object.Instantiate(prefab, parent.Value.transform);
            view.InvokeComplete += (bool b) => {
                // Only a true answer proceeds; any other answer leaves the view up and the state
                // waiting.
                if (b) {
                    Debug.Log("* 利用規約同意(仮)");
                    ReproSettings.Setup();
                    Analytics.instance.Track("【タップ】利用規約に同意");
                    new AgreeTermsUseCase().Execute(user)
                      .Subscribe(_ =>
                      {
                          Finish();
                      });
                }
            };
            _termsView = view;
        }

        public override void OnExit() 
        {
            if (null != _termsView) {
                Object.Destroy(_termsView.gameObject);
            }
            _termsView = null;
        }
    }
    
} // Main.PlayMaker
