/*
 * Sends a scanned QR value for a coupon to CouponQRUpdateApi and copies the returned state onto
 * the caller's model. It also records the member confirmation flag, then emits the server's coupon
 * once. Errors pass through unchanged.
 */
using System;
using mg.Event;
using UniRx;
using Main.DataSource;

//
// QRコードを送信するユースケース
//
namespace Main
{
    public class SendCouponQRUseCase
    {
        //--------------------------------------------------------------
        // execute
        //--------------------------------------------------------------
        public IObservable<CouponModel> Execute(CouponModel model, string qr)
        {
            return Observable.Create<CouponModel>(observer =>
            {
                string qrString = qr;
                // If the text contains '=', only the piece between the first and second '=' is
                // sent. For example, "a=b=c" yields "b", and "a=" yields an empty string.
                if(qr.IndexOf("=")!= -1)
                {
                    qrString = qr.Split('=')[1];
                }
                new CouponQRUpdateApi()
                    .Execute(model, qrString)
                    .Subscribe(
                        (CouponQRUpdateApi.ResponseData o) =>
                        {
                            CouponModel couponModel = o.userCoupon;
                            // The caller's model is updated in place, so anything holding it sees
                            // the new state, while the emitted value is the server's copy.
                            model.state = couponModel.state;
                            MemberModel.instance.confirmOpen = o.confirmMemberFlag;
                            observer.OnNext(couponModel);
                            observer.OnCompleted();
                        },
                        (Exception error) => observer.OnError(error)
                    );
                return Disposable.Empty;
            });
        }
    }
}
