/*
 * Fetches talk logs for an agent from TalkLogApi, passing the optional last entry and the limit
 * (100 by default). It then caches them in TalkLogRepository and emits the array once.
 */
using System;
using UniRx;
using Main.DataSource;
using UnityEngine;

namespace Main
{
    public class GetTalkLogUseCase
    {
        public IObservable<TalkLogModel[]> Execute(string agentId, TalkLogModel last = null, int limit = 100)
        {
            return Observable.Create<TalkLogModel[]>(observer => {
                // Logs are cached before being emitted, so subscribers can already read them from
                // the repository in OnNext.
                new TalkLogApi().Execute(agentId, last, limit).Subscribe(logs => {
                    Debug.Log(logs);
                    TalkLogRepository.instance.Put(logs);
                    observer.OnNext(logs);
                    observer.OnCompleted();
                }, error => {
                    Debug.Log(error);
                    observer.OnError(error);
                });
                return Disposable.Empty;
            });
        }
    }
}
