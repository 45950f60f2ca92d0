/*
 * Marks a coupon as used by sending its couponId to CouponUseApi. It copies the returned state
 * onto the caller's model and emits the server's coupon once. Errors pass through unchanged.
 */
using System;
using mg.Event;
using UniRx;
using Main.DataSource;

//
// クーポン使用のユースケース
//
namespace Main
{
    public class UseCouponUseCase
    {
        //--------------------------------------------------------------
        // execute
        //--------------------------------------------------------------
        public IObservable<CouponModel> Execute(CouponModel model)
        {
            return Observable.Create<CouponModel>(observer =>
            {
                new CouponUseApi()
                    .Execute(model.couponId)
                    .Subscribe(
                        (CouponUseApi.ResponseData o) =>
                        {
                            CouponModel couponModel = o.userCoupon;
                            // The caller's model changes in place, so anything holding it sees the
                            // new state without refetching.
                            model.state = couponModel.state;
                            observer.OnNext(couponModel);
                            observer.OnCompleted();
                        },
                        (Exception error) => observer.OnError(error)
                    );
                // Unsubscribing does not dispose the inner API subscription.
                return Disposable.Empty;
            });
        }
    }
}
