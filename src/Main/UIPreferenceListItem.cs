/*
 * A settings row that chooses its icon sprite from the model title and raises InvokeItem when
 * tapped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using mg.Event;

namespace Main
{
	public class UIPreferenceListItem : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// Starts with an empty handler, so a tap with no subscriber still raises the event without
		/// error.
		/// </summary>
		public event mg.Event.EventHandler InvokeItem = () => { };

		[SerializeField] protected Image _titleImage;
		[SerializeField] protected Sprite _itemSoundImage;
		[SerializeField] protected Sprite _itemQuestionImage;
		[SerializeField] protected Sprite _itemInquiryImage;
		[SerializeField] protected Sprite _itemTermImage;
		[SerializeField] protected Sprite _itemPrivacyImage;
		[SerializeField] protected Sprite _itemCopyrightImage;
		[SerializeField] protected Sprite _itemNewsImage;
		[SerializeField] protected Sprite _itemFeaturesImage;

		public void UpdateData(PreferenceItemModel model)
		{
			// Titles must match one of the eight fixed strings exactly; any other title leaves the
			// image's sprite unchanged.
			switch (model.title) {
				case "お知らせ":
					_titleImage.sprite = _itemNewsImage;
				break;
				case "サウンド":
					_titleImage.sprite = _itemSoundImage;
				break;
				case "機能説明":
					_titleImage.sprite = _itemFeaturesImage;
				break;
				case "よくある質問":
					_titleImage.sprite = _itemQuestionImage;
				break;
				case "お問い合わせ":
					_titleImage.sprite = _itemInquiryImage;
				break;
				case "利用規約":
					_titleImage.sprite = _itemTermImage;
				break;
				case "プライバシーポリシー":
					_titleImage.sprite = _itemPrivacyImage;
				break;
				case "著作権情報":
					_titleImage.sprite = _itemCopyrightImage;
				break;
			}
		}

		public void OnPointerClick(PointerEventData ped)
		{
			InvokeItem();
		}
	}
}
