/*
 * Shows the detail of one coupon on its own canvas and lets the user either scan a QR code or mark
 * the coupon as used. Awake builds the canvas and detail box, so UpdateData must come after it.
 * Each tap disables the detail box while its flow runs. A use case then sends the request under a
 * loading indicator, and on success `_couponUpdated` is set and the box state is refreshed.
 * Closing the box reports that flag through InvokeClose and then destroys the view.
 */
using UnityEngine;
using UniRx;

namespace Main
{
  // クーポン詳細View
  public class CouponDetailView : MonoBehaviour
  {
    [SerializeField]
    protected UICanvas _canvasPrefab;

    [SerializeField]
    protected UICouponDetailBox _detailBoxPrefab;

    [SerializeField]
    protected GameObject _couponQRBoxPrefab;

    [SerializeField]
    protected UILoadingIndicator _loadingIndicatorPrefab;

    protected UICanvas _canvas;

    protected UICouponDetailBox _detailBox;

    /// <summary>
    /// Becomes true after any successful QR send or coupon use and is never reset, so InvokeClose
    /// reports whether anything changed during this view's whole life.
    /// </summary>
    protected bool _couponUpdated;

    /// <summary>
    /// The empty default delegate lets the close path invoke the event even when nobody has
    /// subscribed.
    /// </summary>
    public event mg.Event.EventHandler<bool> InvokeClose = (_) => {};

    // public
    public void UpdateData (CouponModel o)
    {
      Analytics.instance.TrackCouponAction ("【画面】クーポン詳細", o);
      // A local copy is captured so the tap handlers below act on this exact box instance.
      var detailBox = _detailBox;
      detailBox.UpdateData (o);
      // While the QR reader is open the detail box stays disabled; it is re-enabled only when the
      // QR box raises its own close event.
      detailBox.InvokeQRReader += (CouponModel data) => {
        Analytics.instance.Track ("【タップ】QRコード読み取る");
        detailBox.enabled = false;
        _InitQRReader (data);
      };
      // Same pattern as the QR flow: the detail box stays disabled until the confirm dialog is
      // dismissed, the use fails or the box is rebuilt.
      detailBox.InvokeUseCoupon += (CouponModel data) => {
        Analytics.instance.TrackCouponAction ("【タップ】クーポン使用", data);
        detailBox.enabled = false;
        _InitUseCoupon (data);
      };
    }

    #region protected
    protected void Awake ()
    {
      // Unity runs Awake during Instantiate, so a caller can call UpdateData on the returned
      // instance straight away and `_detailBox` already exists.
      _canvas = Instantiate(_canvasPrefab, this.transform).VisibleHeader(true).VisibleFooter(true); 
      _detailBox = Instantiate(_detailBoxPrefab, _canvas.container);
      // The flag is raised before Destroy so listeners still receive it while this object is
      // alive.
      _detailBox.InvokeClose += () => {
        InvokeClose(_couponUpdated);
        Destroy(gameObject);
      };
    }

    protected void _InitQRReader (CouponModel o)
    {
      var qrBox = Instantiate(_couponQRBoxPrefab, _canvas.container).GetComponent<UICouponQRBox>();
      qrBox.Show();
      qrBox.InvokeClose += () => {
        _detailBox.enabled = true;
      };
      // Runs for every code the reader produces; each scan gets its own loading indicator, which
      // both the success and error paths destroy.
      qrBox.InvokeQR += (string qr) => {
        Debug.Log("QR : " + qr);
        var loading = Instantiate(_loadingIndicatorPrefab, _canvas.container);

        new SendCouponQRUseCase().Execute(o, qr).Subscribe(updatedCoupon => {
          Analytics.instance.Track("【完了】QRコード読み取り完了");
          _couponUpdated = true;
          Debug.Log(updatedCoupon);
          Destroy(loading.gameObject);
          // Unity's null comparison is also true for a destroyed object, so Hide is skipped if the
          // QR box is already gone.
          if (null != qrBox) qrBox.Hide();
          fentedor.Dialog.AlertDialog.Builder()
            .Title("読み取り成功！")
            .Message("”決定”を押して店内スタッフに\n画面を提示してください。")
            .Positive(() => {
              // Defers the member question to the next Update frame instead of opening it inside
              // the success dialog's button callback.
              Observable.NextFrame(FrameCountType.Update).Subscribe(_ => {
                // The member question is asked only when the member model's confirmOpen equals 1;
                // for any other value nothing more happens after the success dialog.
                if (MemberModel.instance.confirmOpen == 1) {
                  fentedor.Dialog.AlertDialog.Builder()
                    .Title("“まねきねこ会員“ですか？")
                    .Message("会員でなくても当クーポンは使用できます")
                    .Positive(() => {
                      Debug.Log("Member Alert / Positive Push");
                      Analytics.instance.Track("【タップ】招き猫会員選択");
                      var store = new DataSource.MemberStore();
                      // Member answer stores 1; the non-member branch below stores 0 through a new
                      // store instance.
                      store.Save(1);
                    }, "会員")
                    .Negative(() => {
                      Debug.Log("Member Alert / Negative Push");
                      Analytics.instance.Track("【タップ】招き猫非会員選択");
                      var store = new DataSource.MemberStore();
                      store.Save(0);
                    }, "非会員")
                    .Build();
                }
              });
            }).Build();
          // Runs as soon as the success dialog is built, not when it is dismissed, and it passes
          // the original model rather than the returned one.
          _detailBox.UpdateState(o);
        }, error => {
          Debug.Log(error);
          Destroy(loading.gameObject);
          var e = (DataSource.ResponseError)error;
          fentedor.Dialog.AlertDialog.Builder()
            .Title(e.title)
            .Message(e.text)
            .Positive(() => {
              // Retry restarts scanning on the same QR box; the negative button hides it instead.
              qrBox.StartQRReader();
            })
            .Negative(() => {
              qrBox.Hide();
            })
            .Build();
        });
      };
    }

    protected void _InitUseCoupon (CouponModel o)
    {
      // Nothing is sent until the positive button is pressed; this dialog is only the confirmation
      // step.
      fentedor.Dialog.AlertDialog.Builder()
        .Title("使用済みにします(店内スタッフ操作用)")
        .Message("”決定”を押すとこのクーポンを使用済みにします。\n一度その操作を行うと取り消すことはできません。")
        .Positive(() => {
          var loading = Instantiate(_loadingIndicatorPrefab, _canvas.container);
          new UseCouponUseCase().Execute(o).Subscribe(updatedCoupon => {
            _couponUpdated = true;
            Debug.Log(updatedCoupon);
            Destroy(loading.gameObject);
            _detailBox.UpdateState(o);
          }, error => {
            Debug.Log(error);
            Destroy(loading.gameObject);
            // On failure the box is re-enabled before the error dialog so the user can try again.
            _detailBox.enabled = true;
            var e = (DataSource.ResponseError)error;
            fentedor.Dialog.AlertDialog.Builder()
              .Title(e.title)
              .Message(e.text)
              .Build();
          });
        })
        .Negative(() => {
          // Cancel re-enables the box one Update frame later rather than inside the dialog
          // callback.
          Observable.NextFrame(FrameCountType.Update).Subscribe(_ => {
            _detailBox.enabled = true;
          });
        })
        .Build();
    }
    #endregion
  }
}
