/*
 * Runs the use cases that work without a server, audio options and local talk lines, then tests
 * the pieces they rest on: JSON response handling, the talk log repository and coupon counting. Ok
 * and Run come from NetworkTests; they subscribe to each observable and run frames until it
 * answers. Results are read from model fields and from lists filled by the observers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Main;
using Main.DataSource;
using UniRx;
using Xunit;
using static Tests.NetworkTests;

namespace Tests
{
    /// <summary>The app's local jobs (no server call) through their use cases, then the rules they rest on.</summary>
    public class LocalTests : IDisposable
    {
        readonly TestWorld _world = new TestWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void AudioOptionsAreClamped()
        {
            var audio = App.instance.option.audioOptions;
            // Volumes are clamped to 0..100, so 150 becomes 100 and -5 becomes 0.
            Ok(new ApplyAudioOptionsUseCase().Execute(150, -5));
            Assert.Equal((100, 0), (audio.bgmVolume, audio.voiceVolume));
        }

        [Fact]
        public void LocalTalkGivesOneLineAllLinesOrAnError()
        {
            // With layer part 3 the default situation gives line id 3 with motion 2, shown for the
            // minimum seconds.
            TouchReactionModel.instance.LayerParts = 3;
            var one = Ok(new GetLocalTalkUseCase().Execute("a01", Situation.DEFAULT));
            Assert.Equal((3, "a01", "もう、どこ触ってるの！", 2), (one.data.id, one.data.agentId, one.data.saying, one.data.motionCode));
            Assert.Equal(SpeakerType.AGENT, one.data.speakerType);
            Assert.Equal(TalkModel.MIN_SECONDS, one.seconds);

            TouchReactionModel.instance.LayerParts = 10;   // a part past the nine lines gives the first
            Assert.Equal("頭をなでてくれるの？ありがとう！", Ok(new GetLocalTalkUseCase().Execute("a01", Situation.DEFAULT)).data.saying);
            TouchReactionModel.instance.LayerParts = 0;
            Assert.Equal("むにゃむにゃ……", Ok(new GetLocalTalkUseCase().Execute("a01", Situation.SLEEP)).data.saying);

            var all = new List<TalkModel>();
            var done = false;
            // ALL emits each of a02's lines for the situation and then completes; done is already
            // true right after Subscribe, before any frame runs.
            new GetLocalTalkUseCase().Execute("a02", Situation.AGENT_DECIDED, GetLocalTalkUseCase.Option.ALL)
                .Subscribe(all.Add, () => done = true);
            Assert.True(done);
            Assert.Equal(new[] { "a02", "a02" }, all.Select(t => t.data.agentId));
            Assert.Equal(2, all.Select(t => t.data.saying).Distinct().Count());

            // An unknown agent id fails the observable instead of emitting a line.
            Assert.NotNull(Run(new GetLocalTalkUseCase().Execute("a09", Situation.DEFAULT)).error);
            // A touch whose lines fail to come leaves the controller free for the next touch.
            App.instance.user.mainAgentId = "a09";
            var controller = new ActorLocalTalkController(false);
            controller.ExecuteLocalTalk(Situation.DEFAULT);
            Assert.False(controller.busy);
        }

        // The rules the jobs rest on.

        [Fact]
        public void JsonResponseEmitsTheDataRaisesFatalErrorsOrFails()
        {
            var got = new List<object>();
            // Builds a fresh observer per call: OnNext adds numCoupons, OnError adds the exception
            // and OnCompleted adds "done", so got records what was called and in what order.
            Func<IObserver<CouponModel.Count>> observer = () => Observer.Create<CouponModel.Count>(c => got.Add(c.numCoupons), got.Add, () => got.Add("done"));
            FatalError fatal = null;
            App.instance.InvokeFatalError += e => fatal = e;

            // Error code 0 counts as success: the data is emitted and then completed.
            new JsonResponse().Execute(observer(), "{\"data\":{\"numCoupons\":2},\"error\":{\"code\":0}}");
            Assert.Equal(new object[] { 2, "done" }, got);

            got.Clear();
            // Code 901 goes to the app's fatal error event as MAINTENANCE, and the observer gets
            // no call at all.
            new JsonResponse().Execute(observer(), "{\"error\":{\"code\":901,\"title\":\"メンテナンス中\",\"text\":\"しばらくお待ちください\"}}");
            Assert.Empty(got);
            Assert.Equal((FatalErrorType.MAINTENANCE, "メンテナンス中"), (fatal.type, fatal.title));

            fatal = null;
            // Code 101 is not fatal: the observer fails with a ResponseError carrying the code and
            // title, and the fatal event stays unset.
            new JsonResponse().Execute(observer(), "{\"error\":{\"code\":101,\"title\":\"認証エラー\"}}");
            var error = Assert.IsType<ResponseError>(Assert.Single(got));
            Assert.Equal((101, "認証エラー"), (error.code, error.title));
            Assert.Null(fatal);
        }

        [Fact]
        public void TalkLogFindLatestSkipsEmptyLinesAndReturnsOldestFirst()
        {
            var log = TalkLogRepository.instance;
            // Puts ids 3, 12, 7 and 9, then a 10 with an empty saying, then 7 again with new text
            // that replaces the earlier 7.
            log.Put(new[] { 3, 12, 7, 9 }.Select(id => new TalkLogModel { id = id, saying = "line " + id }).ToArray());
            log.Put(new TalkLogModel { id = 10, saying = "" });
            log.Put(new TalkLogModel { id = 7, saying = "again" });

            // The latest two by id, skipping the empty 10, are 9 and 12, returned in ascending
            // order.
            Assert.Equal(new[] { 9, 12 }, log.FindLatest(2).Select(m => m.id));
            // Asking for ten returns all four non-empty lines, oldest first, with the replaced
            // saying for 7.
            Assert.Equal(new[] { "line 3", "again", "line 9", "line 12" }, log.FindLatest(10).Select(m => m.saying));
        }

        [Fact]
        public void CouponCountsOnlyVisibleAndUnreadCoupons()
        {
            // Six coupons, three of which count as visible with one of those unread; From leaves
            // the unread count at 0, and only WithUnReadFrom fills it.
            var coupons = new[] { (1, false), (2, true), (3, false), (4, false), (1, true), (9, false) }
                .Select(c => new CouponModel { state = c.Item1, read = c.Item2 }).ToArray();
            var count = CouponModel.Count.WithUnReadFrom(coupons);
            Assert.Equal((6, 3, 1), (count.numCoupons, count.numVisibleCoupons, count.numUnreadCoupons));
            count = CouponModel.Count.From(coupons);
            Assert.Equal((6, 3, 0), (count.numCoupons, count.numVisibleCoupons, count.numUnreadCoupons));
        }
    }
}
