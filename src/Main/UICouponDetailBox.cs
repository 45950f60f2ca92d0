/*
 * Displays one coupon: UpdateData fills the text fields, starts loading the coupon image, and
 * calls UpdateState to rebuild the action button for the coupon's state. READABLE coupons get a QR
 * button that raises InvokeQRReader, USABLE ones a button that raises InvokeUseCoupon, and USED
 * ones a disabled button plus a visible alert. Awake adds a header whose left button raises
 * InvokeClose.
 */
using UnityEngine;
using UnityEngine.UI;
using Main.DataSource;
using mg.Event;
using fentedor.Util;
using System;

using UniRx;

namespace Main
{
    public class UICouponDetailBox : MonoBehaviour
    {
        [SerializeField] protected Text _alertText;
        [SerializeField] protected Image _couponImage;
        [SerializeField] protected Text _titleText;
        [SerializeField] protected Text _descriptionText;
        [SerializeField] protected Text _expirationDateText;
        [SerializeField] protected Text _termsTitleText;
        [SerializeField] protected Text _termsText;
        [SerializeField] protected Transform _buttonContainer;
        [SerializeField] protected UIHeader _headerPrefab;
        [SerializeField] protected Button _couponQRButtonPrefab;
        [SerializeField] protected Button _couponUsableButtonPrefab;
        [SerializeField] protected Button _couponUsedButtonPrefab;

        public event mg.Event.EventHandler<CouponModel> InvokeQRReader = a => { };
        public event mg.Event.EventHandler<CouponModel> InvokeUseCoupon = a => { };
        public event mg.Event.EventHandler InvokeClose = () => { };

        public void UpdateData(CouponModel o)
        {
            Debug.Log("* Detail : " + o.coupon.title);
            _titleText.text = o.coupon.title;
            _descriptionText.text = o.coupon.remark;
            _expirationDateText.text = o.coupon.finishedAtString;
            _termsText.text = o.coupon.term;

            HttpRequest.instance.GetTexture(o.coupon.imageUrl)
                .Subscribe(texture =>
                {
                    // The sprite spans the whole texture with its pivot at the bottom-left corner;
                    // preserveAspect keeps the image from stretching in the Image rect.
                    _couponImage.sprite = Sprite.Create(texture,
                        new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    _couponImage.preserveAspect = true;
                })
                // A box closed before its image arrives drops the image.
                .AddTo(this);

            UpdateState(o);
        }

        public void UpdateState(CouponModel o)
        {
            // Removes the previous buttons through TransformUtil.DestroyChildren before adding one
            // for the current state.
            TransformUtil.DestroyChildren(_buttonContainer);

            // The alert shows only for USED coupons and is hidden for every other state.
            _alertText.gameObject.SetActive(o.stateType == CouponModel.StateType.USED);        

            // States not listed below get no button.
            switch (o.stateType)
            {
                case CouponModel.StateType.READABLE:
                    var qrButton = Instantiate(_couponQRButtonPrefab, _buttonContainer);
                    // The listener captures o, so the click reports the coupon passed to this
                    // call; the enabled check mutes it while the box is disabled.
                    qrButton.onClick.AddListener(() =>
                    {
                        if (enabled)
                        {
                            InvokeQRReader(o);
                        }
                    });
                    break;
                case CouponModel.StateType.USABLE:
                    var usableButton = Instantiate(_couponUsableButtonPrefab, _buttonContainer);
                    usableButton.onClick.AddListener(() =>
                    {
                        if (enabled)
                        {
                            InvokeUseCoupon(o);
                        }
                    });
                    break;
                case CouponModel.StateType.USED:
                    _alertText.text = "使用済み";
                    var usedButton = Instantiate(_couponUsedButtonPrefab, _buttonContainer);
                    // A used coupon gets a non-interactable button, so it offers no action.
                    usedButton.interactable = false;
                    break;
            }
        }

        void Awake()
        {
            Instantiate(_headerPrefab, this.transform)
                .LeftButton("クーポン一覧", true, () =>
                {
                    InvokeClose();
                },
                true);
        }
    }
}
