using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    /// <summary>
    /// Sends the shop's QR text for a coupon and emits the coupon in its new state.
    /// </summary>
    public class CouponQRUpdateApi
    {
        private const string RELATIVE_URL = "/coupon_qr";

        public IObservable<ResponseData> Execute(CouponModel model, string qr)
        {
            return Observable.Create<ResponseData>(observer =>
            {
                var data = new RequestData
                {
                    couponId = model.couponId,
                    qr = qr,
                };
                var request = HttpRequestForm.CreateWith(data);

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
            public string qr;
        }

        [Serializable]
        public class ResponseData
        {
            public CouponModel userCoupon;
            /// <summary>
            /// 1 asks the user whether they are a member.
            /// </summary>
            public int confirmMemberFlag;
        }
    }
}
