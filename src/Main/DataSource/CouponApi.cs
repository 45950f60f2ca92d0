/*
 * Posts the read flag, wrapped by HttpRequestForm, to the coupon path under the current
 * ApiSettings base address. It then hands the reply text and the subscriber to JsonResponse.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    /// <summary>
    /// Fetches the user's coupons. read=true tells the server the list has been seen.
    /// </summary>
    public class CouponApi
    {
        private const string RELATIVE_URL = "/coupon";

        public IObservable<CouponModel[]> Execute(bool read)
        {
            // Each subscription sends a new request. Disposable.Empty means unsubscribing does not
            // stop the post.
            return Observable.Create<CouponModel[]>(observer =>
            {
                var data = new RequestData
                {
                    read = read,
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
            public bool read;
        }
    }
}
