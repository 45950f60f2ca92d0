/*
 * Posts one coupon id to the coupon-use path and lets JsonResponse deliver the reply to the
 * subscriber as ResponseData. A transport failure arrives as a ResponseError.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    /// <summary>
    /// Marks a coupon as used and emits it in its new state.
    /// </summary>
    public class CouponUseApi
    {
        private const string RELATIVE_URL = "/coupon_use";

        public IObservable<ResponseData> Execute(int couponId)
        {
            return Observable.Create<ResponseData>(observer =>
            {
                var data = new RequestData
                {
                    couponId = couponId,
                };
                var request = HttpRequestForm.CreateWith(data);

                // ApiSettings.data is read on each subscription, so changing ApiSettings.type
                // sends later calls to the other server.
                var url = ApiSettings.data.baseUrl + RELATIVE_URL;
                HttpRequest.instance.PostJson(url, JsonUtility.ToJson(request))
                    .Subscribe(jsonString => new JsonResponse().Execute(observer, jsonString),
                               error => observer.OnError(ResponseError.FromSystemException(error)));
                return Disposable.Empty;
            });
        }

        [Serializable]
        public class RequestData
        {
            public int couponId;
        }

        [Serializable]
        public class ResponseData
        {
            /// <summary>
            /// JsonUtility fills this by field name, so it must match the reply's JSON key.
            /// </summary>
            public CouponModel userCoupon;
        }
    }
}
