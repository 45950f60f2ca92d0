/*
 * Parses an API reply and routes it to an observer according to its error field.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.DataSource
{
    public class JsonResponse
    {
        public void Execute<TResponseData>(IObserver<TResponseData> observer, string jsonString)
        {
            var response = JsonUtility.FromJson<APIServer.Response<TResponseData>>(jsonString);
            // A missing error or a code of 0 counts as success: the data is emitted, then the
            // stream completes.
            if (null == response.error || response.error.code == 0)
            {
                observer.OnNext(response.data);
                observer.OnCompleted();
            }
            else if(FatalError.OccurredFrom(response.error))
            {
                // Fatal codes are stored on App.instance instead, and the observer gets no
                // notification at all.
                App.instance.fatalError = FatalError.CreateFrom(response.error);
            }
            else
            {
                // Any other error, including an unknown code, reaches the observer as the
                // ResponseError itself.
                observer.OnError(response.error);
            }
        }
    }
}
