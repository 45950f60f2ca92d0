namespace Main {

public class UITalkBgCover : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField] protected UnityEngine.UI.Image _fadeImage;

	//. Event
	public event mg.Event.EventHandler<bool> InvokeTalkIntarvalActive	= (bool a) => {};
	public event mg.Event.EventHandler<bool> InvokeInputBoxEnable		= (bool a) => {};


	/// <summary>
	/// Shows the cover fully black and blocks talk intervals and input until fadeStart runs.
	/// </summary>
	public void fadeReset()
	{
		setObjectActive(true);
		_fadeImage.color = new UnityEngine.Color(0.0f, 0.0f, 0.0f, 1);
		this.InvokeTalkIntarvalActive(false);
		this.InvokeInputBoxEnable(false);
	}

	public void fadeStart(float duration = 1f)
	{
		// The GameObject is deactivated right after the cross-fade starts, so the cover disappears
		// at once whatever the duration.
		_fadeImage.CrossFadeAlpha(0f, duration, false);
		setObjectActive(false);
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
