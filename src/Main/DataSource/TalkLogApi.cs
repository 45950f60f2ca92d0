/*
 * Fetches a page of talk logs for an agent, sending the id of the last log the caller holds and a
 * page size. Replies go through JsonResponse, and transport failures become code -1 errors.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    public class TalkLogApi
    {        
        private const string RELATIVE_URL = "/talk_log";

        public IObservable<TalkLogModel[]> Execute(string agentId, TalkLogModel last, int limit)
        {
            return Observable.Create<TalkLogModel[]>(observer =>
            {
                // The id is 0 when last is null, otherwise last.id. The limit is passed through
                // unchecked.
                var data = new RequestData
                {
                    id = (last != null) ? last.id : 0,
                    agentId = agentId,
                    limit = limit,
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
            public int id;
            public string agentId;
            public int limit;
        }
    }
}
