/*
 * Lists coupons. ClearData removes existing rows, and UpdateData appends a row for each visible
 * coupon and shows the alert text when none is visible; both return this for chaining. A row click
 * is re-raised as InvokeItem while the list is enabled. Start adds a header: its left button
 * raises InvokeClose, and its right button records an analytics event and opens an info box.
 */
using UnityEngine;
using UnityEngine.UI;
using Main.DataSource;
using mg.Event;
using fentedor.Util;

namespace Main
{
    public class UICouponListBox : MonoBehaviour
    {
        [SerializeField] protected GameObject _content;
        [SerializeField] protected Text _alertText;
        [SerializeField] protected UIHeader _headerPrefab;
        [SerializeField] protected GameObject _itemPrefab;
        [SerializeField] protected UICouponInfoBox _infoBoxPrefab;

        public event EventHandler<CouponModel> InvokeItem = a => { };
        public event EventHandler InvokeClose = () => { };

        public UICouponListBox ClearData()
        {
            TransformUtil.DestroyChildren(_content.transform);
            return this;
        }

        public UICouponListBox UpdateData(CouponModel[] ls)
        {
            // Hidden coupons are skipped: with [visible, hidden, visible], two rows are added and
            // the alert stays hidden.
            for (int i = 0, c = ls.Length; i < c; i++)
            {
                var m = ls[i];

                if (!m.visible)
                {
                    continue;
                }

                _AddItem(ls[i]);
            }

            // An empty array has no visible coupon, so the alert is shown.
            _alertText.gameObject.SetActive(!System.Array.Exists(ls, m => m.visible));

            return this;
        }

        protected void _AddItem(CouponModel o)
        {
            var item = Instantiate(_itemPrefab, _content.transform)
                .GetComponent<UICouponListItem>();
            item.UpdateData(o);
            item.InvokeItem += () =>
            {
                if (enabled)
                {
                    InvokeItem(o);
                }
            };
        }

        void Start()
        {
            Instantiate(_headerPrefab, this.transform)
                .Title("クーポン一覧")
                .LeftButton("トップ", true, () => { InvokeClose(); }, true)
                .RightButton("利用方法", false, () =>
                {
                    Analytics.instance.Track("【タップ】利用方法");
                    var info = Instantiate(_infoBoxPrefab, this.transform);
                    // Each tap opens a new info box, and each box destroys only its own GameObject
                    // when closed.
                    info.InvokeClose += () => Destroy(info.gameObject);
                }, true);
        }
    }
}
