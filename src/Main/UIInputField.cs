/*
 * Extends InputField to raise a click event, and a done event when the on-screen keyboard reports
 * done. The first interactable click starts a per-frame check of the keyboard and adds an
 * onEndEdit handler; both are removed when editing ends. _focus keeps later clicks from adding
 * duplicates before then.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

namespace Main {

public class UIInputField : InputField
{
	//. Event
	public event mg.Event.EventHandler InvokeClick	= () => {};
	public event mg.Event.EventHandler InvokeDone	= () => {};

	//. Field
	protected bool _focus 	= false;
	protected bool _done	= false;

	public override void OnPointerClick(PointerEventData e)
	{
		// A click on a non-interactable field hides and drops any keyboard instead of focusing.
		if( !this.interactable )
		{
			if( m_Keyboard != null )
			{
				m_Keyboard.active = false;
			}

			m_Keyboard = null;

			return;
		}

		base.OnPointerClick(e);
		
		InvokeClick();

		if( !_focus )
		{
			_focus = true;

			System.IDisposable disposable = null;

			disposable = this.UpdateAsObservable().
			Subscribe(_ => {
				if( m_Keyboard != null && m_Keyboard.done )
				{
					UnityEngine.Debug.Log("* DONE");

					InvokeDone();

					if( disposable != null )
					{
						disposable.Dispose();
						disposable = null;
					}
				}
			});

			UnityEngine.Events.UnityAction<string> handler = null;
			// The handler removes itself, so the variable must exist before the lambda refers to
			// it.
			handler = (string s) => {
				if( disposable != null )
				{
					disposable.Dispose();
					disposable = null;
				}

				this.onEndEdit.RemoveListener(handler);
				_focus = false;
			};

			this.onEndEdit.AddListener(handler);
		}
	}
}

}
