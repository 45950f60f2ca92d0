/*
 * Header above the chat log with a title, coupon and preference buttons, and a background image.
 * Each method returns this so calls can be chained. Awake records the background color that
 * Background(true) restores. Coupon creates a single unread badge on first use and reuses it
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Main {

public class UITalkLogHeader : MonoBehaviour
{
	[SerializeField] protected Text	_titleText;
	[SerializeField] protected Button _couponButton;
	[SerializeField] protected Button _preferenceButton;
	[SerializeField] protected Image _backgroundImage;
	[SerializeField] protected UIBadge _couponBadgePrefab;

	protected Color _defaultBackgroundColor;
	protected UIBadge _couponBadge;

	//. Method
	public UITalkLogHeader Background(bool visible)
	{
		if (visible) {
			_backgroundImage.color = _defaultBackgroundColor;
		} else {
			// A fully transparent color hides the background while the image stays enabled.
			_backgroundImage.color = new Color (0, 0, 0, 0);
		}
		return this;
	}

	public UITalkLogHeader ButtonPrimaryColor()
	{
		return this;
	}

	public UITalkLogHeader Title(string title)
	{
		_titleText.text = title;
		return this;
	}

	/// <summary>
	/// Handlers are added, not replaced, so every call adds one more listener.
	/// </summary>
	public UITalkLogHeader OnCoupon(UnityAction handler)
	{
		_couponButton.onClick.AddListener(handler);
		return this;
	}

	public UITalkLogHeader OnPreference(UnityAction handler)
	{
		_preferenceButton.onClick.AddListener(handler);
		return this;
	}

	public UITalkLogHeader Coupon(CouponModel.Count couponCount)
	{
		_couponButton.gameObject.SetActive (true);
		if (_couponButton.gameObject.activeSelf)
		{
			if (null == _couponBadge)
			{
				_couponBadge = Instantiate (
					this._couponBadgePrefab,
					_couponButton.transform);
			}
			int numUnreadCoupons = couponCount.numUnreadCoupons;
			// The badge shows only with at least one unread coupon; a count of zero hides it, but
			// its value is still updated.
			_couponBadge.gameObject.SetActive (0 < numUnreadCoupons);
			_couponBadge.UpdateData (numUnreadCoupons);
		}

		return this;
	}

	//. UnityCallback
	void Awake()
	{
		_defaultBackgroundColor = _backgroundImage.color;
	}
}

}
