/*
 * Calls the login endpoint and emits the parsed user, login, alert, asset and session data. Each
 * subscription builds the request envelope and posts it through HttpRequest. JsonResponse then
 * emits the data, raises a server error or records a fatal one, and transport failures become a
 * code -1 ResponseError.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    public class LoginApi
    {        
        private const string RELATIVE_URL = "/login";

        public IObservable<ResponseData> Execute()
        {
            return Observable.Create<ResponseData>(observer =>
            {
                // The uuid comes from Repro.GetUserID() and the agent is the user's main agent;
                // both are read at subscribe time.
                var data = new RequestData
                {
                    uuid = Repro.GetUserID(),
                    agentId = App.instance.user.mainAgentId,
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
            public string agentId;
            /// <summary>
            /// Terms and policy default to 1 and are not changed here.
            /// </summary>
            public int terms = 1;
            public int policy = 1;
            public string uuid = string.Empty;
        }

        [Serializable]
        public class ResponseData 
        {
            public UserModel user;
            public LoginModel login;
            public AlertModel alert;
            public AssetModel asset;
            public bool session;
        }
    }
}
