/*
 * Panel that mirrors the accumulated Unity log from a DevelopLogMessage into a scrolling text
 * view, shows the app version, and offers close and load-TitleScene buttons. OnEnable subscribes
 * to the log and copies its current text, and OnDisable unsubscribes, so the view only updates
 * while the panel is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Main;

namespace Develop
{
	public class DebugStageCanvas : MonoBehaviour
	{
		[SerializeField]
		protected Text			_versionText = null;

		[SerializeField]
		protected Button		_closeButton = null;

		[SerializeField]
		protected ScrollRect 	_scrollView = null;

		[SerializeField]
		protected Text			_logText = null;

		[SerializeField]
		protected Button		_titleButton = null;

		protected DevelopLogMessage _logMessage = null;

		private void OnEnable()
		{
			// Listeners are added on every enable and removed on disable, so each click runs once.
			_closeButton.onClick.AddListener(()=>
			{
				Destroy( gameObject );
			});

			_titleButton.onClick.AddListener(()=>
			{
				SceneManager.LoadScene( "TitleScene" );
			});

			// Needs a DevelopLogMessage in the scene; if none exists this returns null and the
			// subscription on the next line throws.
			_logMessage = FindObjectOfType<DevelopLogMessage>();
			_logMessage.InvokeLogMessageAdded += this._OnLogMessage;

			_logText.text = _logMessage.text;
		}

		private void Start()
		{
			_versionText.text = "ver " + App.instance.version;
			// A zero position scrolls to the bottom, where the newest log lines are.
			_scrollView.normalizedPosition = Vector2.zero;
		}

		private void OnDisable()
		{
			_closeButton.onClick.RemoveAllListeners();
			_titleButton.onClick.RemoveAllListeners();
			_logMessage.InvokeLogMessageAdded -= this._OnLogMessage;	
			_logMessage = null;
		}

		protected void _OnLogMessage( string message )
		{
			_logText.text = message;
			_scrollView.normalizedPosition = Vector2.zero;
		}
	}
}
