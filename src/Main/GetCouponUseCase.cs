/*
 * Fetches the coupon list through CouponApi, stores a count of those coupons on the app's current
 * user, and then emits the list once and completes. Errors from the API are forwarded unchanged.
 */
using System;
using mg.Event;
using UniRx;
using Main.DataSource;

//
// クーポン取得のユースケース
//
namespace Main
{
    public class GetCouponUseCase
    {
        //--------------------------------------------------------------
        // execute
        //--------------------------------------------------------------
        public IObservable<CouponModel[]> Execute(bool read)
        {
            return Observable.Create<CouponModel[]>(observer =>
            {
                new CouponApi()
                    .Execute(read)
                    .Subscribe( 
                        (CouponModel[] ls) => 
                        {
                            // When read is true, the count is taken over every returned coupon.
                            // Otherwise the unread variant of the counter computes it.
                            App.instance.user.couponCount = read
                                                    ? CouponModel.Count.From(ls)
                                                    : CouponModel.Count.WithUnReadFrom(ls);
                            observer.OnNext(ls);
                            observer.OnCompleted();
                        },
                        (Exception error) => observer.OnError(error)
                    );
                // Returning an empty disposable means unsubscribing does not dispose the inner API
                // subscription.
                return Disposable.Empty;
            });
        }

    }
}
