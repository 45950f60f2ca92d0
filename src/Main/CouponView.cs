/*
 * Shows the coupon list and reports it at start. Start builds the canvas and list and then fetches
 * coupons. Tapping an item disables the list and opens a detail view. When that view closes, the
 * list is re-enabled and the coupons are fetched again only if the detail view reports a change.
 */
using UnityEngine;
using TMPro;
using UniRx;

namespace Main
{
  // クーポンリストView
  public class CouponView : MonoBehaviour, PlayMaker.IInvokeClose
  {
    [SerializeField]
    protected UICanvas _canvasPrefab;

    [SerializeField]
    protected UILoadingIndicator _loadingIndicatorPrefab;

    [SerializeField]
    protected GameObject _couponBoxPrefab;

    [SerializeField]
    protected CouponDetailView _detailViewPrefab;

    protected UICanvas _canvas;

    protected UICouponListBox _couponBox;

    public event mg.Event.EventHandler InvokeClose = () => {};

    protected void Start ()
    {
      // 開いたときにレポート
      Analytics.instance.TrackCouponView();
      // 行動ログ
      App.instance.user.actionTrack.Step(UserActionTrackType.COUPON_VIEW);
      var canvas = Instantiate(_canvasPrefab, this.transform).VisibleHeader(true).VisibleFooter(true);
      _canvas = canvas; 
      var list = Instantiate(_couponBoxPrefab, canvas.container).GetComponent<UICouponListBox>();
      list.InvokeItem += (CouponModel data) => {
        // The list stays disabled while a detail view is open; the detail view's close handler
        // turns it back on.
        _couponBox.enabled = false;
        _InitDetail(data);
      };
      list.InvokeClose += () => {
        InvokeClose();
        Destroy(gameObject);
      };
      _couponBox = list;
      // Runs after `_couponBox` is assigned, because the fetch reads that field.
      _FetchCoupons();
    }

    protected void _FetchCoupons ()
    {
      var couponBox = _couponBox;
      var canvas = _canvas;
      var loadingIndicator = Instantiate(_loadingIndicatorPrefab, canvas.container);
      new GetCouponUseCase().Execute(true).Subscribe(ls => {
        Destroy(loadingIndicator.gameObject);
        // Clearing first replaces the list with the fetched result instead of appending to what is
        // already shown.
        couponBox.ClearData().UpdateData(ls);
      }, error => {
        Destroy(loadingIndicator.gameObject);
        var e = (DataSource.ResponseError)error;
        fentedor.Dialog.AlertDialog.Builder()
          .Title(e.title)
          .Message(e.text)
          .Build();
      });
    }

    protected void _InitDetail (CouponModel data)
    {
      var view = Instantiate(_detailViewPrefab, this.transform);
      view.UpdateData(data);
      // Example: opening a coupon and closing it without using it reports false, so the list is
      // re-enabled but not fetched again.
      view.InvokeClose += (bool updated) => {
        _couponBox.enabled = true;
        if (updated)
          _FetchCoupons(); // データ更新
      };
    }
  }
}
