/*
 * Shared playback core for the actor talk controllers. _InitTalkQueue subscribes to an
 * AgentTalkQueue, so each emitted talk becomes _currentTalk, optionally waits for its voice clip,
 * and then plays on the actor for o.seconds before ending. _currentTalk acts as a token. The Start
 * and End steps check it, so a voice fetch or timer that finishes after StopTalk, or after a newer
 * talk, does nothing. Subclasses override _StartTalk and _EndTalk to raise events and advance the
 * queue.
 */
using System;
using UnityEngine;
using UniRx;
using Main.DataSource;
using Main.Command;

namespace Main
{
    /// <summary>
    /// アクター トークコントローラー
    /// </summary>
    public class BaseActorTalkController
    {
        #region vars
        /// <summary>アクター</summary>
        protected IActor _actor;
        /// <summary>ボイスクリップの有効無効</summary>
        protected bool _voiceEnabled;
        /// <summary>ビジー</summary>
        protected bool _busy;
        /// <summary>テキスト表示キュー</summary>
        protected AgentTalkQueue _agentTalkQueue;
        /// <summary>現在のトーク</summary>
        protected TalkModel _currentTalk;
        #endregion
        #region public
        public BaseActorTalkController() {
        }
        public IActor actor {
			get {
				return _actor;
			}
			set {
				_actor = value;
			}
		}
		public bool busy {
			get {
				return _busy;
			}
		}
        /// <summary>
        /// トーク終了
        /// </summary>
        public virtual void StopTalk() {
			// Clearing _currentTalk makes any pending voice callback or end timer fail its If
			// check, so nothing resumes after a stop.
			if (_actor != null) {
				_actor.StopTalk();
			}
			_currentTalk = null;
            _busy = false;
			_agentTalkQueue.Clear();
        }
        /// <summary>
        /// トーク初期化
        /// </summary>
        protected void _InitTalkQueue()
        {
            var agentTalkQueue = new AgentTalkQueue();
            // The queue must be created before the Execute methods run, because they call Clear
            // and Next on it.
            agentTalkQueue.Observe().Subscribe(o => 
            {
                // 2つ目再生直後の next で _currentTalk が中途半端な状態なので、次の _currentTalk を取得しないよう回避
                if (_currentTalk != null) {
                    Debug.Log("> current talk not null");
                    return;
                }
                _currentTalk = o;

                // ボイスがなければ再生しない
                if (_voiceEnabled) {
                    // With an empty voice string the talk starts at once. Otherwise it starts once
                    // the fetch succeeds or fails, so a voice error never blocks the text.
                    if (o.data.voice == String.Empty) {
                        _StartTalkIf(o);
                    }
                    else {
                        var useCase = new GetVoiceUseCase();
                        // TalkModelを使ってAudioClipを取得する
                        var observable = useCase.Execute(o.data);
                        observable.Subscribe(audioClip => 
                        {
                            Debug.Log("* audioClip");
                            o.audioClip = audioClip;
                            _StartTalkIf(o);
                        }, e => 
                        {
                            // ボイスがなくても再生する
                            _StartTalkIf(o);
                        });
                    }                    
                }
                else{
                    _StartTalkIf(o);
                }
            });
            _agentTalkQueue = agentTalkQueue;
        }
        /// <summary>
        /// 現在のトークであれば開始する
        /// </summary>
        protected void _StartTalkIf(TalkModel o){
            // 既に再生されているか、cancelがあった場合は中断
            if (_currentTalk == null || _currentTalk != o) {
                Debug.LogWarning("> not StartTalk");
                return;
            }
            _StartTalk(o);
        }

        protected virtual void _StartTalk(TalkModel o) {
            if (_actor != null) {
                _actor.Talk(o);
            }
            // Busy is set again here because a queued follow-up line is started after _EndTalk has
            // cleared it.
            _busy = true;
            // The end is scheduled from the talk's own duration. For example, with o.seconds 4 the
            // end check runs 4 seconds after start.
            Observable.Timer(TimeSpan.FromSeconds(o.seconds)).Subscribe(_ => 
            {
                _EndTalkIf(o);
            });
        }
        /// <summary>
        /// 現在のトークであれば終了する
        /// </summary>
        protected void _EndTalkIf(TalkModel o = null){
            // 既に終了されているか、cancelがあった場合は中断
            if (_currentTalk == null || _currentTalk != o) {
                Debug.LogWarning("> not EndTalk");
                return;
            }
            // This is skipped if StopTalk or another talk replaced o during the wait.
            _EndTalk(o);
        }

        protected virtual void _EndTalk(TalkModel o) {
            _busy = false;
			_currentTalk = null;
        }
        #endregion
        #region private
        protected string _GetAgentId() {
            // With no actor, the id comes from the logged-in user's main agent.
            return _actor != null ? _actor.data.agentId : App.instance.user.mainAgentId;
        }
        #endregion
    }
}
