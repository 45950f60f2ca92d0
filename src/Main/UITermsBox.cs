/*
 * Turns button taps into events. Agree raises InvokeAgree, and the terms and policy buttons raise
 * InvokeWebView with the matching URL from URLSettings.
 */
using mg.Event;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class UITermsBox : MonoBehaviour 
    {
		#region inspector
		[SerializeField]
		protected Button _agreeButton;
		[SerializeField]
		protected Button _termsButton;
		[SerializeField]
		protected Button _policyButton;
		#endregion

		#region property
		public event EventHandler InvokeAgree = delegate {};
		public event EventHandler<string> InvokeWebView = delegate {};
		#endregion

        void Start()
        {
            _agreeButton.onClick.AddListener(delegate
			{
				InvokeAgree();
			});

			_termsButton.onClick.AddListener(delegate
			{
				// The URL is read at tap time, not when Start runs.
				InvokeWebView(URLSettings.data.terms);
            });

			_policyButton.onClick.AddListener(delegate
			{
				InvokeWebView(URLSettings.data.policy);
			});
        }
    }
}
