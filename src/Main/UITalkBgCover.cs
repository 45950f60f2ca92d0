/*
 * Black cover over the talk background. fadeReset makes it visible and fully opaque, then disables
 * the talk interval and input box through events. fadeStart cross-fades it to transparent and
 * enables both again. A timer tied to this component's lifetime deactivates the cover after the
 * fade's duration.
 */
using System;
using UniRx;

namespace Main {

public class UITalkBgCover : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField] protected UnityEngine.UI.Image _fadeImage;

	protected IDisposable _fadeEnd;

	//. Event
	public event mg.Event.EventHandler<bool> InvokeTalkIntarvalActive	= (bool a) => {};
	public event mg.Event.EventHandler<bool> InvokeInputBoxEnable		= (bool a) => {};


	public void fadeReset()
	{
		// Cancels a deactivation still pending from an earlier fadeStart, so it cannot hide the
		// cover that was just reset.
		if (_fadeEnd != null) _fadeEnd.Dispose();
		setObjectActive(true);
		_fadeImage.color = new UnityEngine.Color(0.0f, 0.0f, 0.0f, 1);
		this.InvokeTalkIntarvalActive(false);
		this.InvokeInputBoxEnable(false);
	}

	public void fadeStart(float duration = 1f)
	{
		// The GameObject is deactivated once the cross-fade has run for the duration.
		_fadeImage.CrossFadeAlpha(0f, duration, false);
		_fadeEnd = Observable.Timer(TimeSpan.FromSeconds(duration)).Subscribe(_ => setObjectActive(false)).AddTo(this);
		this.InvokeTalkIntarvalActive(true);
		this.InvokeInputBoxEnable(true);
	}

	public UITalkBgCover setObjectActive(bool state)
	{
		gameObject.SetActive(state);
		return this;
	}
}

}
