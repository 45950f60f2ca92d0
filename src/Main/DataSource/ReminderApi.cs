/*
 * Posts to the reminder endpoint and emits an array of reminders. It follows the same subscribe,
 * post and JsonResponse dispatch path as the other API classes.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    public class ReminderApi
    {        
        private const string RELATIVE_URL = "/reminder";

        public IObservable<ReminderModel[]> Execute()
        {
            return Observable.Create<ReminderModel[]>(observer =>
            {
                // The payload is empty, but the envelope still carries the user token and version.
                var data = new RequestData();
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
        }
    }
}
