/*
 * Sticker picker panel. stickerBoxOpen fills it with one item per sprite in the loaded sticker
 * bundle, shows it, and disables the input box and talk interval through events. Choosing a
 * sticker or pressing close hides the panel, enables both again and raises InvokeTalkStickerEnded.
 * Choosing a sticker also sends its @n@ text.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;

namespace Main {

public class UITalkStickerBox : MonoBehaviour
{
	[SerializeField] protected GameObject		_content;
	[SerializeField] protected Button			_closeButton;
	[SerializeField] protected GameObject		_stickerItemPrefab;
	
	//. Event
	public event mg.Event.EventHandler<bool>		InvokeTalkIntervalActive	=	(bool a) => {};
	public event mg.Event.EventHandler<bool>		InvokeInputBoxEnable		=	(bool a) => {};
	public event mg.Event.EventHandler<string>		InvokeTalkStickerSend		=	(string a) => {};
	public event mg.Event.EventHandler				InvokeTalkStickerEnded		=	() => {};
	

	//. MonoBehaviour
	void Start()
	{
		_closeButton.onClick.AddListener(() => {
			Analytics.instance.Track("【タップ】スタンプ一覧閉じる");

			// Closing runs on the next frame instead of inside the click callback.
			Observable.NextFrame().Subscribe (_ => {
				_stickerBoxClose();
			});
		});
	}
	public UITalkStickerBox	ClearData()
	{
		fentedor.Util.TransformUtil.DestroyChildren (_content.transform);
		return this;
	}

	public UITalkStickerBox stickerBoxActive(bool state)
	{
		gameObject.SetActive (state);
		return this;
	}
	
	public UITalkStickerBox stickerBoxOpen()
	{
		// Items are appended without clearing, so ClearData must run before reopening or the
		// stickers repeat.
		_UpdateData();

		stickerBoxActive(true);
		_userInputControl(false);
		return this;
	}
	
	protected void _UpdateData()
	{
		var bundle = AssetBundleModel.instance.assetBundle;
		// Requires a loaded sticker bundle; the input box makes the sticker button usable only
		// when one exists.
		Sprite[] bundleAssets = bundle.LoadAssetWithSubAssets<Sprite>(bundle.name);

		for( int i = 0, imax = bundleAssets.Length; i < imax; ++i )
		{
			var item = Instantiate(_stickerItemPrefab, _content.transform).
				GetComponent<UITalkStickerItem>();
			item.UpdateData(bundleAssets[i]);

			item.InvokeStickerItemSend += (string text) => {
				Analytics.instance.Track("【タップ】スタンプ選択");
				_stickerBoxClose (text);
			};
		}
	}
	
	protected void _stickerBoxClose()
	{
		stickerBoxActive(false);
		_userInputControl(true);
		this.InvokeTalkStickerEnded();
	}
	protected void _stickerBoxClose(string text)
	{
		stickerBoxActive(false);
		_userInputControl(true);
		this.InvokeTalkStickerEnded();
		// Ended is raised before the sticker text is sent.
		this.InvokeTalkStickerSend(text);
	}

	protected void _userInputControl(bool state)
	{
		InvokeInputBoxEnable(state);
		InvokeTalkIntervalActive(state);
	}

}

}
