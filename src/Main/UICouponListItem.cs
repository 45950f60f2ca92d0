/*
 * Shows one coupon row. UpdateData fills the title and an expiry text prefixed with a tilde, then
 * downloads the coupon image and turns it into a sprite once it arrives. A tap on the row raises
 * InvokeItem, and OnDestroy frees the sprite and the texture made from the download.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using mg.Event;

namespace Main
{
	public class UICouponListItem : MonoBehaviour, IPointerClickHandler
	{
		public event mg.Event.EventHandler InvokeItem = () => { };

		[SerializeField] protected Text _titleText;
		[SerializeField] protected Text _expirationDateText;
		[SerializeField] protected Image _couponImage;

		protected Sprite _sprite;

		public void UpdateData(CouponModel o)
		{
			CouponModel.Master coupon = o.coupon;

			_titleText.text = coupon.title;
			_expirationDateText.text = "~" + coupon.finishedAtString;

			DataSource.HttpRequest.instance.GetTexture(o.coupon.imageUrl).Subscribe(
				t => {
					// The sprite covers the whole texture, with its pivot at the bottom-left
					// corner and one pixel per unit; preserveAspect then keeps its proportions
					// inside the image.
					_sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero, 1);
					_couponImage.sprite = _sprite;
					_couponImage.preserveAspect = true;
				},
				error => {
					Debug.Log(error);
				})
				// A row destroyed before its image arrives drops the image.
				.AddTo(this);
		}

		/// <summary>
		/// The downloaded texture and its sprite go with the row.
		/// </summary>
		private void OnDestroy()
		{
			if (null != _sprite) {
				Destroy(_sprite.texture);
				Destroy(_sprite);
			}
		}

		public void OnPointerClick(PointerEventData ped)
		{
			InvokeItem();
		}
	}
}
