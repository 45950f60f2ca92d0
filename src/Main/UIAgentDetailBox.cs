/*
 * Shows one agent's name and description and raises InvokeBack, InvokeOk or InvokeSpeech when the
 * matching button is clicked. Start attaches the listeners once, and each checks enabled, so
 * disabling the component mutes the buttons without removing listeners. The content image and the
 * toggle button swap which of the two is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Main;
using mg.Event;
using fentedor.Util;

using UniRx;

namespace Main
{
    public class UIAgentDetailBox : MonoBehaviour
    {
        [SerializeField] protected Button _backButton;
        [SerializeField] protected Text _nameText;
        [SerializeField] protected Text _descriptionText;
        [SerializeField] protected Button _okButton;
        [SerializeField] protected Button _speechButton;
        [SerializeField] protected Button _contentImageAsButton;

        [SerializeField] protected GameObject _toggleContent;
        [SerializeField] protected Button _toggleButton;

        /// <summary>
        /// Events default to empty delegates, so the buttons can raise them without null checks.
        /// </summary>
        public event EventHandler InvokeBack = () => { };
        public event EventHandler InvokeOk = () => { };
        public event EventHandler InvokeSpeech = () => { };

        public void UpdateData(AgentMaster master)
        {
            _nameText.text = master.name;
            _descriptionText.text = master.description;

            var text = _okButton.GetComponentInChildren<Text>();
            // The OK label is the agent name followed by a fixed suffix.
            text.text = master.name + "をポケフレにする";
        }

        void Start()
        {
            _backButton.onClick.AddListener(() =>
            {
                if (enabled)
                {
                    // Resets the touched-part value that SimpleModel's hit tests write, before the
                    // back listeners run.
                    TouchReactionModel.instance.LayerParts = 0;
                    InvokeBack();
                }
            });

            _okButton.onClick.AddListener(() =>
            {
                if (enabled)
                {
                    InvokeOk();
                }
            });

            _speechButton.onClick.AddListener(() =>
            {
                if (enabled)
                {
                    InvokeSpeech();
                }
            });

            _contentImageAsButton.onClick.AddListener(() =>
            {
                if (enabled)
                {
                    // Deferred with UniRx NextFrame, so the content hides and the toggle button
                    // appears on the frame after the click rather than inside the click handler.
                    Observable
                        .NextFrame()
                        .Subscribe(_ =>
                        {
                            _toggleContent.SetActive(false);
                            _toggleButton.gameObject.SetActive(true);
                        });
                }
            });

            _toggleButton.onClick.AddListener(() =>
            {
                if (enabled)
                {
                    Observable
                        .NextFrame()
                        .Subscribe(_ =>
                        {
                            _toggleContent.SetActive(true);
                            _toggleButton.gameObject.SetActive(false);
                        });
                }
            });
        }
    }
}
