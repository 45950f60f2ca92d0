/*
 * Plays local talks, which are fetched by situation through GetLocalTalkUseCase rather than from a
 * conversation request, and relays each stage as an event. Either Execute method sets busy, fills
 * the inherited talk queue and calls Next. Playback then runs in BaseActorTalkController, and the
 * overrides below raise start and end events around it. _EndTalk advances the queue, so a
 * multi-line result plays one line after another.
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
    public class ActorLocalTalkController : BaseActorTalkController
    {
		#region vars
		/// <summary>
		/// トークデータの取得イベント
		/// </summary>
		public event mg.Event.EventHandler<TalkModel> InvokeTalkReady = (TalkModel a) => {};
		/// <summary>
		/// トークの取得イベント
		/// </summary>
		public event mg.Event.EventHandler<TalkModel> InvokeTalkStart = (TalkModel a) => {};
		/// <summary>
		/// トーク終了のイベント
		/// </summary>
		public event mg.Event.EventHandler<TalkModel, bool> InvokeTalkEnd = (TalkModel a, bool b) => {};
		/// <summary>
		/// エラーイベント
		/// </summary>
		public event mg.Event.EventHandler<Exception> InvokeError = (Exception a) => {};
		#endregion
		#region public
		/// <summary>
		/// The actor starts null and can be set later through the actor property. Until it is set,
		/// the agent id falls back to the user's main agent, and
		/// ActorTouchController.EnableTouchReaction wires nothing.
		/// </summary>
		public ActorLocalTalkController(bool voiceEnabled = true): base() {
			_actor = null;
			_voiceEnabled = voiceEnabled; 

            _InitTalkQueue();
        }
        /// <summary>
        /// ローカルトーク実行
        /// </summary>
        public void ExecuteLocalTalk(Situation situation)
        {
			// Busy is set before the fetch, so touch reactions that arrive meanwhile are dropped.
			// _EndTalk, StopTalk or a failed fetch clears it.
			_busy = true;
            var useCase = new GetLocalTalkUseCase();
            // RANDOM_ONE asks for a single talk. Each talk that arrives replaces whatever the
            // queue held before playback starts.
            var observable = useCase.Execute(_GetAgentId(), situation, GetLocalTalkUseCase.Option.RANDOM_ONE);
            observable.Subscribe(o => 
            {
                InvokeTalkReady(o);
                // 表示テキストキューにAgentTalkを登録し再生開始
                _agentTalkQueue.Clear();
                _agentTalkQueue.Add(o);
                _agentTalkQueue.Next();
            }, error => 
            {
                Debug.Log(error);
                _busy = false;
                InvokeError(error);
            });
        }
        /// <summary>
        /// Collects every talk for the situation before playing. The queue is cleared only when the
        /// first item arrives, and later items are appended to it. Ready is raised only on
        /// completion, with that first item, and then playback begins.
        /// </summary>
        public void ExecuteLocalTalkAll(Situation situation)
		{
            _busy = true;
            var useCase = new GetLocalTalkUseCase();
            var observable = useCase.Execute(_GetAgentId(), situation, GetLocalTalkUseCase.Option.ALL);
            TalkModel first = null;
            observable.Subscribe(o => 
            {
                if (first == null) {
                    _agentTalkQueue.Clear();
                    first = o;
                }
                _agentTalkQueue.Add(o);
            }, error => 
            {
                Debug.Log(error);
                _busy = false;
                InvokeError(error);
            }, () => 
            {
                InvokeTalkReady(first);
                // 表示テキストキューにAgentTalkを登録し再生開始
                _agentTalkQueue.Next();
            });
		}
        #endregion
        #region protected
        protected override void _StartTalk(TalkModel o) {
			base._StartTalk(o);
			InvokeTalkStart(o);
        }
        protected override void _EndTalk(TalkModel o) {
			base._EndTalk(o);
			// The base clears the current talk first, so Next can emit the following queued line.
			// Whatever Next returns is handed to listeners with the finished talk.
			InvokeTalkEnd(o, _agentTalkQueue.Next());
        }
        #endregion
    }
}
