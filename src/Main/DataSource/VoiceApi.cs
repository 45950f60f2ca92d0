/*
 * Requests synthesized speech for a text using a given AITalk preset and emits the reply's speech
 * string. The call goes to the voice server's own base URL rather than the one the other APIs use.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    public class VoiceApi
    {        
        private const string RELATIVE_URL = "/speech";

        public IObservable<ResponseData> Execute(string text, AITalkPresetMaster master)
        {
            return Observable.Create<ResponseData>(observer =>
            {
                var data = new RequestData();
                data.text = text;
                // The preset name goes in a one-element array, and the full preset is sent as a
                // JSON string nested inside the request JSON.
                data.xvoice = new []{master.preset.name};
                data.xpreset = master.preset.ToJsonString();
                var request = HttpRequestForm.CreateWith(data);

                var url = ApiSettings.data.voiceBaseUrl + RELATIVE_URL;
                // Passing false keeps the response body out of debug logs, which show "res < ..."
                // instead.
                HttpRequest.instance.PostJson(url, JsonUtility.ToJson(request), false)
                    .Subscribe(jsonString => new JsonResponse().Execute(observer, jsonString),
                               error => observer.OnError(ResponseError.FromSystemException(error)));
                return Disposable.Empty;
            });
        }

        [Serializable]
        public class RequestData
        {
            public string text;
            public string[] xvoice;
            public string xpreset;
        }

        [Serializable]
        public class ResponseData 
        {
            public string speech;
        }
    }
}
