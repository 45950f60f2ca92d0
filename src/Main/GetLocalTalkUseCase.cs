/*
 * Looks up local talk entries for an agent and situation and emits them as TalkModel values.
 * RANDOM_ONE picks a single entry by an index taken from the touch-reaction layer count. ALL emits
 * every entry. A missing or empty lookup ends in an error instead.
 */
using System;
using UniRx;
using UnityEngine;
using Main.DataSource;

namespace Main
{
    public class GetLocalTalkUseCase
    {
        public enum Option
        {
            RANDOM_ONE,
            ALL,
        }

        public IObservable<TalkModel> Execute(string agentId, Situation situation, Option option = Option.RANDOM_ONE)
        {
            return Observable.Create<TalkModel>(observer => {
                AgentLocalTalkMaster[] masters = AgentLocalTalkMasterRepository.instance.FindBy(agentId, situation);
                if (masters == null || masters.Length == 0)
                {
                    // The error carries no message, so subscribers can only tell that nothing
                    // matched.
                    observer.OnError(new Exception());
                    return Disposable.Empty;
                }
                switch (option)
                {
                    case Option.RANDOM_ONE:

                        // The index is LayerParts minus one; for example LayerParts 3 selects
                        // masters[2].
                        int pos = TouchReactionModel.instance.LayerParts - 1;
                        // Falls back to the first entry when the index is negative or past the last
                        // entry (so always when only one entry exists).
                        if (pos < 0 || pos >= masters.Length)
                        {
                            pos = 0;
                        }
                        Debug.Log("[LOG]Reaction : " + pos);
                        Debug.Log("[LOG]Array Size : " + masters.Length);

                        observer.OnNext(new TalkModel(new TalkLogModel(masters[pos])));
                        break;
                    case Option.ALL:
                        // Entries are emitted in the repository's order, one OnNext each, before
                        // the single OnCompleted.
                        for (int i = 0, size = masters.Length; i < size; i++)
                        {
                            TalkLogModel model = new TalkLogModel(masters[i]);
                            observer.OnNext(new TalkModel(model));
                        }
                        break;
                }
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }
    }
}
