/*
 * Runs conversation talks for an actor: a user's input, a timed idle talk, or a reminder taken
 * from local notifications, all sent through GetTalkUseCase. The reply's agent lines go into the
 * inherited queue and play one by one. Each end of a talk logs it, runs a special command or
 * clears the tune box and quiz cover, updates level and hearts, and re-arms the interval timer.
 * The interval settings, busy, _waitForInput and the stored notification strings decide whether
 * the timer or a reminder fires next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Main.DataSource;
using Main.Command;

namespace Main
{
	/// <summary>
	/// アクター トークコントローラー
	/// </summary>
    public class ActorTalkController : BaseActorTalkController
    {
        #region vars
        /// <summary>
        /// インターバルトークの有効無効
        /// </summary>
        protected bool _talkIntervalEnabled;
        /// <summary>
        /// インターバルトークの待ち時間(秒)
        /// </summary>
        protected float _talkIntervalSeconds;
        /// <summary>
        /// インターバルトーク延長用の情報
        /// </summary>
        protected IDisposable _disposableInterval;
        /// <summary>
        /// 前回待ち時間
        /// </summary>
        protected float _beforeTime;
        /// <summary>
        /// 入力待ち(メッセージ非表示など)
        /// </summary>
        protected bool _waitForInput;
        /// <summary>
        /// トークが開始する際のイベント
        /// </summary>
        public event mg.Event.EventHandler InvokeTalkRequest = () => {};
        /// <summary>
        /// リプライ受取りのイベント
        /// </summary>
        public event mg.Event.EventHandler<GetTalkUseCase.Result> InvokeTalkReady = (GetTalkUseCase.Result a) => {};
        /// <summary>
        /// トークの開始イベント
        /// </summary>
        public event mg.Event.EventHandler<TalkModel> InvokeTalkStart = (TalkModel a) => {};
        /// <summary>
        /// トークの終了イベント
        /// </summary>
        public event mg.Event.EventHandler<TalkModel, bool> InvokeTalkEnd = (TalkModel a, bool b) => {};
        /// <summary>
        /// エラーイベント
        /// </summary>
        public event mg.Event.EventHandler<Exception> InvokeError = (Exception a) => {};
        public event mg.Event.EventHandler InvokeTalkTune = () => {};
        public event mg.Event.EventHandler InvokeTalkTuneBoxClose = () => {};
        public event mg.Event.EventHandler InvokeCouponUpdata = () => {};
        public event mg.Event.EventHandler InvokeLevelUpdata = () => {};
        public event mg.Event.EventHandler InvokeDebugHeart = () => {};
        public event mg.Event.EventHandler InvokeQuizCoverActive = () => {};
        public event mg.Event.EventHandler InvokeQuizCoverDeActive = () => {};

        /// <summary>
        /// ローカル通知ユーザーインフォ文字列リスト
        /// </summary>
        protected List<String> _localNotificationUserInfoStrings = new List<String>();
		#endregion
		#region public
        public ActorTalkController() : this(null, true) {}
        public ActorTalkController(bool voiceEnabled) : this(null, voiceEnabled) {}
        /// <summary>
        /// The queue subscription must be made here, because the Execute methods call
        /// _agentTalkQueue.Clear and Next unconditionally.
        /// </summary>
        public ActorTalkController(IActor actor, bool voiceEnable = true) : base() {
			_actor = actor;
			_voiceEnabled = voiceEnable; 

            _InitTalkQueue();
        }
        /// <summary>
        /// アプリ起動直後のトーク実行を行うか
        /// </summary>
        public void ExecuteFirstTalkIfEnabled(float seconds)
        {
            // This only schedules anything if interval talk was already enabled through
            // SetIntervalTalk, because _SetIntervalTalk returns early otherwise.
            UserModel user  = App.instance.user;
            LoginModel login = user != null ? user.login : null;

            // ユーザー情報が取れていない
            if (user == null || login == null) {
                return;
            }
            // アカウントを取得してから初めてのアクセスの場合、速やかにトークを実行
            if (user.actionTrack.done) {
                // A 0.1 second delay makes the first talk play almost at once.
                _SetIntervalTalk(0.1f);
            }
            // アプリ起動後にトークしていた場合には実行しない
            else if (login.updatedAt <= user.lastTalkedAt) {
                return;
            }
            else {
                _SetIntervalTalk(seconds);
            }
        }
        /// <summary>
        /// トーク実行
        /// </summary>
        public void ExecuteTalk(string inputText) {
			_ExecuteTalk(inputText, null);
		}
        /// <summary>
        /// トークの実行
        /// </summary>
        protected void _ExecuteTalk(string inputText, int[] reminderModelIds) {
			// Busy stays true through the whole reply. Only _EndTalk or StopTalk clears it.
			_busy = true;
			InvokeTalkRequest();
			
			var useCase = new GetTalkUseCase();
			var observable = useCase.Execute(new TalkRequestModel() {
				agentId = _GetAgentId(),
				saying = inputText,
				reminderIds = reminderModelIds});
			// On failure, _EndTalk(null) goes through the override below. It raises the end event
			// with a null talk and re-arms the interval timer, so the loop continues after an
			// error.
			observable.Subscribe(_OnTalkResult, error => {
				InvokeError(error);
				_EndTalk(null);
			});
        }
        /// <summary>
        /// リマインダートーク実行
        /// </summary>
        protected void _ExecuteReminderTalk()
        {
            if (! _reminderTalkEnabled())
            {
                return;
            }
            Debug.Log("* Execute Reminder Talk");
            try
            {
                // ローカル通知ユーザーインフォから ReminderModel のIDを取得してリマインダートークを実行
                var list = _localNotificationUserInfoStrings;
                // Every pending notification becomes one id in a single request. For example, two
                // stored strings carrying ReminderModel 3 and 7 send reminderIds {3, 7} with empty
                // saying text.
                var reminderModelIds = new int[list.Count];
                for (int i = 0, size = list.Count; i < size; i++)
                {
                    var json = SimpleJSON.JSON.Parse(list[i]);
                    reminderModelIds[i] = json["ReminderModel"].AsInt;
                }
                _ExecuteTalk(string.Empty, reminderModelIds);
                // The list is cleared only after the request is issued. If any string fails to
                // parse, the exception skips this line and all stored strings remain.
                _localNotificationUserInfoStrings.Clear();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
        /// <summary>
        /// This is the success path for both typed and reminder talks. The user's own line is
        /// logged before the agent's lines play.
        /// </summary>
        protected void _OnTalkResult(GetTalkUseCase.Result result) {
			InvokeTalkReady(result);

			if (result.userLog != null) {
				TalkLogRepository.instance.Put(result.userLog);
			}
			// An empty reply ends the talk at once, which still clears busy and re-arms the
			// interval.
			if (result.agentLogs.Length <= 0) {
				_EndTalk(null);
				return;
			}
			// 表示テキストキューにAgentTalkを登録し再生開始
			_agentTalkQueue.Clear();
			_agentTalkQueue.Add(result.agentLogs);
			_agentTalkQueue.Next();
        }
        /// <summary>
        /// 入力待ち(メッセージ非表示など)
        /// </summary>
        public void WaitForInput(bool waiting) {
            _waitForInput = waiting;
            // The stored interval is reused. Hiding input pauses idle talk, and showing it
            // restarts the countdown from zero.
            SetIntervalTalk(! waiting, _talkIntervalSeconds);
        }
        /// <summary>
        /// インターバルトーク開始/終了
        /// </summary>
        public void SetIntervalTalk(bool active, float seconds) {
            // The values are stored before scheduling, because _EndTalk and the timer callback
            // re-arm from these fields.
            _talkIntervalSeconds = seconds;
            _talkIntervalEnabled = active;
            _SetIntervalTalk(seconds);
        }
        public void SetIntervalTalk(bool active) {
            SetIntervalTalk(active, _talkIntervalSeconds);
        }
        /// <summary>
        /// ローカル通知を受け取る
        /// </summary>
        public void SetReceiveLocalNotification(bool active) {
            // Each true call adds one more handler, so calls with true and false must be paired to
            // avoid duplicate reminder handling.
            if (active)
            {
                LocalNotificationReceiver.instance.InvokeReceive += _OnReceiveLocalNotification;
            }
            else
            {
                LocalNotificationReceiver.instance.InvokeReceive -= _OnReceiveLocalNotification;
            }
        }
        #endregion
        #region private
        /// <summary>
        /// リマインダートークを実行できるか
        /// </summary>
        protected bool _reminderTalkEnabled() {
            // Not while a talk is requested or a reply's next line is loading, which a reminder reply would cut.
            return ! _waitForInput && ! _busy && _currentTalk == null && _localNotificationUserInfoStrings.Count > 0;
        }
        /// <summary>
        /// ローカル通知を受け取ったときイベント時
        /// </summary>
        protected void _OnReceiveLocalNotification(string userInfoJsonString) {
            // Only notifications whose user info mentions ReminderModel are kept. Others are
            // ignored.
            if (! userInfoJsonString.Contains("ReminderModel")) {
                return;
            }
            _localNotificationUserInfoStrings.Add(userInfoJsonString);

            // While busy, the string just waits in the list. The next _SetIntervalTalk, which runs
            // at each talk end, picks it up if interval talk is enabled.
            if (! _busy) {
                _ExecuteReminderTalk();
            }
        }
        /// <summary>
        /// 指定秒数後のインターバルトークを予約する
        /// </summary>
        protected void _SetIntervalTalk(float seconds) {
            // Any pending timer is cancelled first, so at most one interval countdown is live at a
            // time.
            if (_disposableInterval != null) {
                _disposableInterval.Dispose();
            }
            _disposableInterval = null;
            if (! _talkIntervalEnabled) {
                return;
            }
            // A waiting reminder takes the place of the countdown. No timer is armed here, and the
            // reminder talk's end re-arms it.
            if (_reminderTalkEnabled())
            {
                _ExecuteReminderTalk();
            }
            else
            {
                _beforeTime = UnityEngine.Time.time;
                // When the timer fires during a talk, the talk is skipped but the countdown
                // restarts. For example, with 30 seconds, a talk started at t=30 that ends at t=35
                // re-arms in _EndTalk, so the next idle talk is due near t=65.
                _disposableInterval = Observable.Timer(TimeSpan.FromSeconds(seconds)).Subscribe(_ => {
                    if (! _busy) {
                        Debug.Log("* Interval Talk : " + seconds + "[sec](" + (UnityEngine.Time.time - _beforeTime) + "), total time :" + _beforeTime);
                        ExecuteTalk(string.Empty);
                    }
                    _disposableInterval = null;
                    SetIntervalTalk(_talkIntervalEnabled, _talkIntervalSeconds);
                });
            }
        }
        #endregion
        protected override void _StartTalk(TalkModel o) {
			base._StartTalk(o);
			InvokeTalkStart(o);
        }
        protected override void _EndTalk(TalkModel o) {
			base._EndTalk(o);
			// The base is called first, so _currentTalk is null when Next emits the following
			// line.
			InvokeTalkEnd(o, _agentTalkQueue.Next());
            // ログに登録
            if (o != null) {
                TalkLogRepository.instance.Put(o.data);
            }
            // 特別なトークの場合にコマンドを実行
            ITalkCommand command = TalkCommandFactory.CreateFrom(o);
            if (command != null) {
                var bundle = new Command.Bundle() {
                    actorTalkController = this,
                    actor = _actor,
                    talk = o,
                    talkLog = null
                };
                command.Execute(bundle);
            } else {
                // Any plain talk closes the tune box and lowers an active quiz cover.
                // QuizCoverDeActive also turns interval talk back on.
                TuneModel.instance.InitTuneBox();  //変数を初期化
                InvokeTalkTuneBoxClose();  //片付け
                if (QuizCoverModel.instance.active) {
                    QuizCoverModel.instance.active = false;
                    QuizCoverDeActive();
                }
            }
            //レベルをアップデートする
            if (o != null) {
                // The level is copied first. The other values and events apply only when it is
                // above zero.
                LevelHeartModel.instance.lv = o.data.level.lv;
                //レベル0は基本的にあり得ない
                if (LevelHeartModel.instance.lv > 0){ 
                    LevelHeartModel.instance.hearts = o.data.level.hearts;
                    LevelHeartModel.instance.addedHearts = o.data.level.addedHearts;
                    LevelHeartModel.instance.coupon = o.data.level.coupon;
                    LevelHeartModel.instance.bonusMessage = o.data.level.bonusMessage;
                    InvokeLevelUpdata();
                    if (Debug.isDebugBuild) {
                        InvokeDebugHeart();
                    }
                }
            }
            //インターバルトークを再度作成
            SetIntervalTalk(_talkIntervalEnabled, _talkIntervalSeconds);
        }

        public void TuneInfo() {
            InvokeTalkTune();
        }

        public void CouponUpdata() {
            InvokeCouponUpdata();
        }

        /// <summary>
        /// クイズモードトーク開始
        /// </summary>
        public void QuizCoverActive() {
            // Interval talk is off for the whole quiz, and any pending timer is cancelled.
            SetIntervalTalk(false);
            InvokeQuizCoverActive();
        }
        public void QuizCoverDeActive() {
            // This enables interval talk with the stored seconds, even if it was disabled before
            // the quiz.
            SetIntervalTalk(true);
            InvokeQuizCoverDeActive();
        }
    }
}
