/*
 * Chat input bar with a text field, send button, sticker button and a container of mode buttons.
 * UpdateState and the UpdateEnabled helpers set which controls are usable and the placeholder
 * message for each State. Start wires sending to the send button, and to the end of an edit that
 * followed the keyboard's done key. The component's enabled flag gates sending and the
 * input-started event. StashData, RestoreData and ClearData keep a copy of the typed text in
 * _inputData.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Main {

using Command;

public class UITalkInputBox : MonoBehaviour
{
	[SerializeField] protected UIInputField	_inputField;
	[SerializeField] protected Button		_sendButton;
	[SerializeField] protected Transform	_modeButtonContainer;
	[SerializeField] protected Button		_stickerButton;

	protected Text _placeHolderText;
	protected bool _doneButtonPressed;
	protected Color _placeHolderDefaultColor;

	protected bool _modeButtonDisable;

	//. Event
	public event mg.Event.EventHandler<string>	InvokeSend			= (string a) => {};
	public event mg.Event.EventHandler			InvokeInputStarted	= () => {};
	public event mg.Event.EventHandler			InvokeInputEnded	= () => {};
	public event mg.Event.EventHandler			InvokeStickerStarted= () => {};

	//. State
	public enum State {
		IDLE		,
		THINKING	,
		TALKING		,
		LISTENING	,
		ANSWERING	,
	}
	
	//. Method
	public UITalkInputBox UpdateState(State state)
	{
		// Only IDLE leaves the component enabled, and that flag is what the send and input-started
		// paths check.
		enabled = state == State.IDLE;
		
		_UpdateEnabled(enabled, state);

		return this;
	}

	public UITalkInputBox AddModeButton(Button button)
	{
		button.transform.SetParent(_modeButtonContainer, false);
		return this;
	}

	public void StashData()
	{
		// StashData moves the text aside and empties the field; RestoreData puts it back.
		_inputData = _inputField.text;
		_inputField.text = string.Empty;
	}

	public void RestoreData()
	{
		_inputField.text = _inputData;
	}

	public void ClearData()
	{
		_inputField.text = string.Empty;
		_inputData = string.Empty;
	}

	protected string _inputData = string.Empty;

	/// <summary>
	/// The enabled parameter hides the component's flag, so the Tune and Quiz helpers change the
	/// controls without changing whether sends are accepted.
	/// </summary>
	protected void _UpdateEnabled(bool enabled, State state)
	{
		_inputField.interactable	= enabled;
		// Without a loaded sticker bundle the sticker button is left as Start set it, not
		// interactable.
		if(AssetBundleModel.instance.assetBundle != null){
			_stickerButton.interactable		= enabled;
		}

		_modeButtonDisable = false;

		switch( state )
		{
			case State.IDLE:
				_placeHolderText.color = _placeHolderDefaultColor;
				_placeHolderText.text = "メッセージを入力";
				break;

			case State.TALKING:
				_placeHolderText.color = Color.white;
				_placeHolderText.text = "話し中...";
				break;

			case State.THINKING:
				_placeHolderText.color = Color.white;
				_placeHolderText.text = "考え中...";
				break;

			case State.LISTENING:
				_placeHolderText.color = Color.white;
				_placeHolderText.text = "試聴中...";
				break;

			case State.ANSWERING:
				_placeHolderText.color = _placeHolderDefaultColor;
				_placeHolderText.text = "解答中...";
				// ANSWERING turns every mode button off, even when enabled is true, via the check
				// in the loop below.
				_modeButtonDisable = true;

				break;
		}

		_sendButton.interactable	= enabled;

		// Each child of the container must have a Button, since the GetComponent result is used
		// without a check.
		foreach (Transform t in _modeButtonContainer)
		{
			var btn = t.GetComponent<Button>();

			btn.interactable = enabled;

			if (_modeButtonDisable)
			{
				btn.interactable = false;
			}
		}
	}

	public void UpdateEnabledTune(bool enabled)
	{
		// Example: UpdateEnabledTune(false) disables the controls and shows the LISTENING
		// placeholder.
		_UpdateEnabled(enabled, enabled ? State.IDLE : State.LISTENING);
	}

	public void UpdateEnabledQuiz()
	{
		_UpdateEnabled(true, State.ANSWERING);
	}

	public void UpdateDisabledQuiz()
	{
		_UpdateEnabled(true, State.IDLE);
	}

	//. MonoBehaviour
	void Awake()
	{
		// The placeholder and its starting color are cached before any state change, so IDLE and
		// ANSWERING can restore that color.
		_placeHolderText = _inputField.placeholder.gameObject.GetComponent<Text>();
		_placeHolderDefaultColor = _placeHolderText.color;
	}

	void Start()
	{
		_sendButton.onClick.AddListener(() => {
			_InvokeSendIfEnabled();
		});

		_inputField.InvokeClick += () => {
			if (enabled)
			{
				InvokeInputStarted();
			}
		};

		_inputField.InvokeDone += () => {
			if( ! enabled )
			{
				return;
			}

			// The done key only sets a flag; the send happens in the onEndEdit listener below.
			_doneButtonPressed = true;
		};

		// An edit that ends without the done key raises InvokeInputEnded but does not send.
		_inputField.onEndEdit.AddListener((string s) => {
			InvokeInputEnded();
			if( _doneButtonPressed )
			{
				_InvokeSendIfEnabled();
			}
		});

		if(AssetBundleModel.instance.assetBundle != null){
			_stickerButton.onClick.AddListener(() => {
				Analytics.instance.Track("【タップ】スタンプ一覧開く");
				InvokeStickerStarted();
			});
		}else{
			_stickerButton.interactable = false;
		}
	}

	/// <summary>
	/// The text is sent as typed, including an empty string, and the field is not cleared here.
	/// </summary>
	protected void _InvokeSendIfEnabled()
	{
		if( ! enabled )
		{
			return;
		}

		InvokeSend(_inputField.text);
		_doneButtonPressed = false;
	}
}

}
