/*
 * Builds a header bar with a title and optional left and right buttons, using chainable calls that
 * each return the header. LeftButton and RightButton create their button from a prefab on first
 * use and reuse it after that; _SetupButton hides the button instead when active is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Main
{
	public class UIHeader : MonoBehaviour
	{
		[SerializeField] protected Text _titleText;
		[SerializeField] protected UIHeaderButton _leftButtonPrefab;
		[SerializeField] protected UIHeaderButton _rightButtonPrefab;

		protected UIHeaderButton _leftButton;
		protected UIHeaderButton _rightButton;

		public UIHeader Title(string title)
		{
			_titleText.text = title;
			return this;
		}

		/// <summary>
		/// LeftButton must create the button first; until then _leftButton is null.
		/// </summary>
		public UIHeader SetActiveLeftButton(bool active)
		{
			_leftButton.gameObject.SetActive(active);
			return this;
		}

		public UIHeader LeftButton(string title = "", bool arrow = true, UnityAction onClick = null, bool active = true)
		{
			_leftButton = _SetupButton(_leftButton, _leftButtonPrefab, active, title, arrow, onClick);
			return this;
		}

		public UIHeader SetActiveRightButton(bool active)
		{
			_rightButton.gameObject.SetActive(active);
			return this;
		}

		public UIHeader RightButton(string title = "", bool arrow = true, UnityAction onClick = null, bool active = true)
		{
			_rightButton = _SetupButton(_rightButton, _rightButtonPrefab, active, title, arrow, onClick);
			return this;
		}

		protected UIHeaderButton _SetupButton(UIHeaderButton button, UIHeaderButton prefab, bool active, string title, bool arrow, UnityAction onClick)
		{
			// A request with active false never creates a button, so the returned value can stay
			// null.
			if (active) {
				if (null == button) {
					button = Instantiate(prefab, transform);
				}
				button.gameObject.SetActive(true);
				button.Title(title).Arrow(arrow).OnClick(onClick);
			} else {
				if (null != button) {
					button.gameObject.SetActive(false);
				}
			}

			return button;
		}
	}
}
