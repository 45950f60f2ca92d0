/*
 * Configures a UI button from a PlayMaker state. When active it shows the button, wires its click
 * to onClickEvent and optionally relabels it; otherwise it hides the button. The state finishes at
 * once, but the click listener stays attached until OnExit removes it, so clicks while the state
 * is current send the event.
 */
using HutongGames.PlayMaker;
using Main.DataSource;

namespace Main.PlayMaker
{
    public class ButtonStateAction : FsmStateAction
    {
        public FsmGameObject buttonGameObject;
        public FsmEvent onClickEvent;
        public FsmString buttonString;
        public bool active;

        protected UnityEngine.UI.Button _button;

        public override void OnEnter()
        {
            _button = buttonGameObject.Value.GetComponent<UnityEngine.UI.Button>();

            if (active) {
                _button.gameObject.SetActive(true);
                _button.onClick.AddListener(_OnClick);
                // An empty or null string leaves the existing label untouched.
                if (!string.IsNullOrEmpty(buttonString.Value)) {
                    UnityEngine.UI.Text buttonText = _button.GetComponentInChildren<UnityEngine.UI.Text>();
                    if (buttonText != null) {
                        buttonText.text = buttonString.Value;
                    }
                }
            } else {
                _button.gameObject.SetActive(false);
            }
            
            Finish();
        }

        public override void OnExit()
        {
            if (active) {
                _button.onClick.RemoveListener(_OnClick);
            }
            _button = null;
        }

        protected void _OnClick()
        {
            Fsm.Event(onClickEvent);
        }
    }
}
