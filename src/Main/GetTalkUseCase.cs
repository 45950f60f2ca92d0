/*
 * Sends a talk request to TalkApi and splits the reply into the user's echoed line and the agent's
 * lines. The track code is prepared when Execute is called. On success, user sayings are counted,
 * song-info placeholders are blanked and the talk time is stamped.
 */
using System;
using UniRx;
using UnityEngine;
using Main.DataSource;

namespace Main
{
    public class GetTalkUseCase
    {
        /// <summary>
        /// userLog stays null unless the reply's first entry has no agent id.
        /// </summary>
        public struct Result
        {
            public TalkLogModel userLog;
            public TalkLogModel[] agentLogs;
        }

        public IObservable<Result> Execute(TalkRequestModel talkRequestModel)
        {
            Debug.Log("input : " + talkRequestModel.saying);
            UserModel user = App.instance.user;
            UserActionTrackModel tracker = user.actionTrack;
            // A finished action track is consumed: its id goes into the request and the tracker is
            // reset. This happens when Execute is called, even if the result is never subscribed.
            if (tracker.done)
            {
                //親密度計測中のTrackCodeがあった場合はTrackCode使用
                Debug.LogWarning("* User Action Track : " + tracker.id);
                talkRequestModel.trackCode = tracker.id;
                user.actionTrack = new UserActionTrackModel();
            }

            //情報取得用仕様入力
            if (TuneModel.instance.TuneTalk)
            {
                // Appends the digit 2 to the track code; for example 57 becomes 572, and 0 becomes
                // 2.
                talkRequestModel.trackCode = talkRequestModel.trackCode * 10 + 2;
                Debug.LogWarning("trackCode : " + talkRequestModel.trackCode);
            }

            return Observable.Create<Result>(observer => {
                new TalkApi().Execute(talkRequestModel).Subscribe(logs => {
                    // Only a non-empty saying counts toward talk-request analytics, and the user
                    // is saved only in that case.
                    if (!string.IsNullOrEmpty(talkRequestModel.saying))
                    {
                        user.analytics.IncrementTalkRequests();
                        new UserStore().Save(user);
                    }
                    Result result = new Result();
                    // A first entry without an agent id is taken as the user's line; for example
                    // five logs give one userLog and four agentLogs. Otherwise the whole reply
                    // becomes agentLogs.
                    if (logs.Length > 0 && string.IsNullOrEmpty(logs[0].agentId))
                    {
                        result.userLog = logs[0];
                        TalkLogModel[] agentLogs = new TalkLogModel[logs.Length - 1];
                        for (int i = 1, length = logs.Length; i < length; i++)
                        {
                            agentLogs[i - 1] = logs[i];
                            // Song-info placeholder lines keep their command code but lose text
                            // and voice. GetVoiceUseCase rejects an empty saying, so these lines
                            // get no speech.
                            if(agentLogs[i - 1].commandCode == (int)TalkLogModel.CommandCodeType.TUNE_INFO
                                && agentLogs[i - 1].saying.Contains("__SONG_INFO__"))
                            {
                                agentLogs[i - 1].saying = string.Empty;
                                agentLogs[i - 1].voice = string.Empty;
                            }
                        }
                        result.agentLogs = agentLogs;
                    }
                    else
                    {
                        if(logs.Length > 0)
                        {
                            for (int i = 0, length = logs.Length; i < length; i++)
                            {
                                if (logs[i].commandCode == (int)TalkLogModel.CommandCodeType.TUNE_INFO
                                && logs[i].saying.Contains("__SONG_INFO__"))
                                {
                                    logs[i].saying = string.Empty;
                                    logs[i].voice = string.Empty;
                                }
                            }
                        }
                        result.agentLogs = logs;
                    }
                    // Uses seconds since startup, not wall-clock time, and is set in memory
                    // without saving.
                    user.lastTalkedAt = Time.realtimeSinceStartup;
                    observer.OnNext(result);
                    observer.OnCompleted();
                }, error => {
                    observer.OnError(error);
                });
                return Disposable.Empty;
            });
        }
    }
}
