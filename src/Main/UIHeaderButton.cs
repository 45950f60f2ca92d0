/*
 * A header button whose title, arrow visibility and click handler are set by chainable calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Main
{
	public class UIHeaderButton : MonoBehaviour
	{
		[SerializeField] protected Text _titleText;
		[SerializeField] protected Image _arrowImage;
		[SerializeField] protected Button _button;

		public UIHeaderButton Title(string title)
		{
			_titleText.text = title;
			return this;
		}

		public UIHeaderButton Arrow(bool visible)
		{
			_arrowImage.gameObject.SetActive(visible);
			return this;
		}

		public UIHeaderButton OnClick(UnityAction handler)
		{
			// A non-null handler is added alongside any earlier listeners; passing null removes
			// all listeners instead.
			if (null != handler) {
				_button.onClick.AddListener(handler);
			} else {
				_button.onClick.RemoveAllListeners();
			}
			return this;
		}
	}
}
