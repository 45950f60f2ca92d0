/*
 * Runs the network use cases against the local test server and checks both what they return and
 * what they save. It also holds the helpers that other test classes import through a static using.
 * Run subscribes and steps frames until the observable emits or fails. Ok requires success and
 * Fails requires a ResponseError. Login sets agent a01 and runs the login use case, which most
 * calls need for a user token.
 */
using System;
using System.Linq;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Each network job run through its use case or action against the server stand-in on 127.0.0.1:8765.</summary>
    public class NetworkTests : IDisposable
    {
        readonly TestWorld _world = new TestWorld();

        public void Dispose() { _world.Dispose(); }

        /// <summary>Subscribes and runs frames until the observable emits or fails; returns the value or the error.</summary>
        internal static (T value, Exception error) Run<T>(IObservable<T> o, float seconds = 30f)
        {
            // done is set by the first emission or error, so RunUntil stops there; an observable
            // that completes without emitting leaves done false and fails with "no answer".
            T value = default;
            Exception error = null;
            bool done = false;
            o.Subscribe(v => { value = v; done = true; }, e => { error = e; done = true; });
            Assert.True(Engine.RunUntil(() => done, seconds), "no answer");
            return (value, error);
        }

        internal static T Ok<T>(IObservable<T> o)
        {
            var r = Run(o);
            Assert.Null(r.error);
            return r.value;
        }

        internal static ResponseError Fails<T>(IObservable<T> o) { return Assert.IsType<ResponseError>(Run(o).error); }

        internal static UserModel Login()
        {
            App.instance.user.mainAgentId = "a01";
            Ok(new LoginUseCase().Execute());
            return App.instance.user;
        }

        static GetTalkUseCase.Result Talk(string saying)
        {
            return Ok(new GetTalkUseCase().Execute(new TalkRequestModel { agentId = "a01", saying = saying }));
        }

        [Fact]
        public void LoginKeepsTheTokenAndStoresTheSession()
        {
            var user = Login();
            var token = user.userToken;
            Assert.False(string.IsNullOrEmpty(token));
            // The token is also written into the saved user prefs.
            Assert.Contains(token, PlayerPrefs.GetString("user", ""));
            Assert.NotNull(user.login);
            Assert.Null(user.alert);
            Assert.Equal("http://127.0.0.1:8765/assets/stickers.bundle", user.asset.assetUrl);
            Assert.Equal(1, user.asset.version);
            Assert.True(user.asset.size > 0);
            Assert.True(user.session);
            // Login also fills the coupon counts: two visible, both unread.
            Assert.Equal(2, user.couponCount.numVisibleCoupons);
            Assert.Equal(2, user.couponCount.numUnreadCoupons);

            // Logout clears the login but keeps the token, so the next login reuses it.
            new LogoutUseCase().Execute();
            Assert.Null(user.login);
            Login();
            Assert.Equal(token, user.userToken);
            Assert.NotNull(user.login);
        }

        [Fact]
        public void TalkSplitsTheLinesAndSendsTheTrackCodes()
        {
            var user = Login();
            // The COUPON_VIEW step and TuneTalk both mark the next talk request, which consumes
            // them: done and TuneTalk are false afterwards.
            user.actionTrack.Step(UserActionTrackType.COUPON_VIEW);
            TuneModel.instance.TuneTalk = true;
            var r = Talk("hello");
            Assert.Equal("hello", r.userLog.saying);
            Assert.Equal(SpeakerType.USER, r.userLog.speakerType);
            Assert.Equal(2, r.agentLogs.Length);
            Assert.All(r.agentLogs, l => Assert.Equal("a01", l.agentId));
            Assert.Equal(1, r.agentLogs[1].level.addedHearts);
            // trackCode 1*10+2 went out as "1,2": the server answers the coupon-view track with a second line.
            Assert.Equal("クーポン、見てくれたんだね。", r.agentLogs[1].saying);
            Assert.False(user.actionTrack.done);
            Assert.False(TuneModel.instance.TuneTalk);
            Assert.Equal(1, user.analytics.numTalkRequests);
            Assert.Contains("\"numTalkRequests\":1", PlayerPrefs.GetString("user", ""));

            // A song request ends with a TUNE_INFO command line that has no saying or voice and
            // carries preview data in commandData.
            var song = Talk("play a song").agentLogs.Last();
            Assert.Equal((int)TalkLogModel.CommandCodeType.TUNE_INFO, song.commandCode);
            Assert.Equal("", song.saying);
            Assert.Equal("", song.voice);
            Assert.Contains("previewURL", song.commandData);
        }

        [Fact]
        public void TalkLogComesBackAndIsKept()
        {
            Login();
            Talk("first");
            Talk("second");
            var logs = Ok(new GetTalkLogUseCase().Execute("a01"));
            // The two requests give four lines, a user line and an agent line each, in ascending
            // id order.
            Assert.Equal(4, logs.Length);
            Assert.Equal(new[] { "first", "second" }, logs.Where(l => l.speakerType == SpeakerType.USER).Select(l => l.saying));
            Assert.True(logs.Select(l => l.id).SequenceEqual(logs.Select(l => l.id).OrderBy(i => i)));
            var latest = TalkLogRepository.instance.FindLatest(2);
            // FindLatest(2) ends with the user's second line and the agent's answer to it, taken
            // from the log kept locally.
            Assert.Equal(new[] { "second", logs[3].saying }, latest.Select(l => l.saying));
        }

        [Fact]
        public void VoiceBecomesAClipAsLongAsThePcm()
        {
            Login();
            var line = new TalkLogModel { agentId = "a01", emotionCode = 1, saying = "表示", voice = "こんにちは！" };
            var clip = Ok(new GetVoiceUseCase().Execute(line));
            // The stand-in speaks 0.1 s of 16 kHz PCM per character of the voice text.
            Assert.Equal(16000, clip.frequency);
            // Six characters give 6 × 1600 samples, 0.6 seconds at 16 kHz.
            Assert.Equal(6 * 1600, clip.samples);
            Assert.Equal(0.6f, clip.length, 3);

            // An empty saying, an unknown emotion 9 and a voice volume of 0 each fail instead of
            // returning a clip.
            Assert.NotNull(Run(new GetVoiceUseCase().Execute(new TalkLogModel { agentId = "a01", saying = "" })).error);
            Assert.NotNull(Run(new GetVoiceUseCase().Execute(new TalkLogModel { agentId = "a01", emotionCode = 9, saying = "x" })).error);
            App.instance.option.audioOptions.voiceVolume = 0;
            Assert.NotNull(Run(new GetVoiceUseCase().Execute(line)).error);
        }
    }
}
