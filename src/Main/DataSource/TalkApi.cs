/*
 * Posts a talk request to the talk endpoint and emits the resulting talk log entries. The caller's
 * model is sent unchanged as the payload, wrapped with token and version at subscribe time. Errors
 * take the shared JsonResponse and code -1 paths.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    public class TalkApi
    {        
        private const string RELATIVE_URL = "/talk";

        public IObservable<TalkLogModel[]> Execute(TalkRequestModel o)
        {
            return Observable.Create<TalkLogModel[]>(observer =>
            {
                var request = HttpRequestForm.CreateWith(o);

                var url = ApiSettings.data.baseUrl + RELATIVE_URL;
                HttpRequest.instance.PostJson(url, JsonUtility.ToJson(request))
                    .Subscribe(jsonString => new JsonResponse().Execute(observer, jsonString),
                               error => observer.OnError(ResponseError.FromSystemException(error)));
                return Disposable.Empty;
            });
        }
    }
}
