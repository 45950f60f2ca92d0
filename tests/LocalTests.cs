using System;
using System.Collections.Generic;
using System.Linq;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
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
        public void AgreeingToTheTermsIsSavedAndTheTitleThenSkipsThem()
        {
            Assert.False(App.instance.user.agreeTerms);
            Ok(new AgreeTermsUseCase().Execute(App.instance.user));
            Assert.True(App.instance.user.agreeTerms);

            CoreTests.NewProcess();
            Assert.True(App.instance.user.agreeTerms);
            _world.Load("TitleScene");
            Assert.True(_world.Until("[fsm Root] Opening"));
            Assert.Contains("利用規約同意済み", _world.Screen);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TermsView>());
        }

        [Fact]
        public void ApplyingAnAgentSavesItsId()
        {
            Ok(new ApplyAgentUseCase().Execute(AgentMasterRepository.instance.FindById("a02")));
            Assert.Equal("a02", App.instance.user.mainAgentId);
            Assert.Equal("a02", new UserStore().LoadOrCreate().mainAgentId);
        }

        [Fact]
        public void AudioOptionsAreClampedSavedAndReadAsZeroToOne()
        {
            var audio = App.instance.option.audioOptions;
            Ok(new ApplyAudioOptionsUseCase().Execute(150, -5));
            Assert.Equal((100, 0), (audio.bgmVolume, audio.voiceVolume));
            Assert.Equal((1f, 0f), (audio.bgmVolumeFloat, audio.voiceVolumeFloat));
            Assert.False(audio.voiceEnabled);

            Ok(new ApplyAudioOptionsUseCase().Execute(40, 70));
            var saved = new OptionsStore().LoadOrCreate().audioOptions;
            Assert.Equal((40, 70), (saved.bgmVolume, saved.voiceVolume));
            Assert.Equal(0.4f, saved.bgmVolumeFloat, 5);
            Assert.Equal(0.7f, saved.voiceVolumeFloat, 5);
        }

        [Fact]
        public void TalkTipsAreMarkedSeen()
        {
            Assert.False(App.instance.option.tutorialOptions.doneTalkViewTips);
            new ApplyTutorialtalkTips().Execute();
            Assert.True(App.instance.option.tutorialOptions.doneTalkViewTips);
            Assert.True(new OptionsStore().LoadOrCreate().tutorialOptions.doneTalkViewTips);
        }

        [Fact]
        public void LocalTalkGivesOneLineAllLinesOrAnError()
        {
            TouchReactionModel.instance.LayerParts = 3;
            var one = Ok(new GetLocalTalkUseCase().Execute("a01", Situation.DEFAULT));
            Assert.Equal((3, "a01", "もう、どこ触ってるの！", 2), (one.data.id, one.data.agentId, one.data.saying, one.data.motionCode));
            Assert.Equal(SpeakerType.AGENT, one.data.speakerType);
            Assert.Equal(TalkModel.MIN_SECONDS, one.seconds);

            TouchReactionModel.instance.LayerParts = 0;
            Assert.Equal("むにゃむにゃ……", Ok(new GetLocalTalkUseCase().Execute("a01", Situation.SLEEP)).data.saying);

            var all = new List<TalkModel>();
            var done = false;
            new GetLocalTalkUseCase().Execute("a02", Situation.AGENT_DECIDED, GetLocalTalkUseCase.Option.ALL)
                .Subscribe(all.Add, () => done = true);
            Assert.True(done);
            Assert.Equal(new[] { "a02", "a02" }, all.Select(t => t.data.agentId));
            Assert.Equal(2, all.Select(t => t.data.saying).Distinct().Count());

            Assert.NotNull(Run(new GetLocalTalkUseCase().Execute("a09", Situation.DEFAULT)).error);
        }

        // The rules the jobs rest on.

        [Fact]
        public void JsonResponseEmitsTheDataRaisesFatalErrorsOrFails()
        {
            var got = new List<object>();
            Func<IObserver<CouponModel.Count>> observer = () => Observer.Create<CouponModel.Count>(c => got.Add(c.numCoupons), got.Add, () => got.Add("done"));
            FatalError fatal = null;
            App.instance.InvokeFatalError += e => fatal = e;

            new JsonResponse().Execute(observer(), "{\"data\":{\"numCoupons\":2},\"error\":{\"code\":0}}");
            Assert.Equal(new object[] { 2, "done" }, got);

            got.Clear();
            new JsonResponse().Execute(observer(), "{\"error\":{\"code\":901,\"title\":\"メンテナンス中\",\"text\":\"しばらくお待ちください\"}}");
            Assert.Empty(got);
            Assert.Equal((FatalErrorType.MAINTENANCE, "メンテナンス中"), (fatal.type, fatal.title));

            fatal = null;
            new JsonResponse().Execute(observer(), "{\"error\":{\"code\":101,\"title\":\"認証エラー\"}}");
            var error = Assert.IsType<ResponseError>(Assert.Single(got));
            Assert.Equal((101, "認証エラー"), (error.code, error.title));
            Assert.Null(fatal);
        }

        [Fact]
        public void TalkLogFindLatestSkipsEmptyLinesAndReturnsOldestFirst()
        {
            var log = TalkLogRepository.instance;
            log.Put(new[] { 3, 12, 7, 9 }.Select(id => new TalkLogModel { id = id, saying = "line " + id }).ToArray());
            log.Put(new TalkLogModel { id = 10, saying = "" });
            log.Put(new TalkLogModel { id = 7, saying = "again" });

            Assert.Equal(new[] { 9, 12 }, log.FindLatest(2).Select(m => m.id));
            Assert.Equal(new[] { "line 3", "again", "line 9", "line 12" }, log.FindLatest(10).Select(m => m.saying));
        }

        [Fact]
        public void CouponCountsOnlyVisibleAndUnreadCoupons()
        {
            var coupons = new[] { (1, false), (2, true), (3, false), (4, false), (1, true), (9, false) }
                .Select(c => new CouponModel { state = c.Item1, read = c.Item2 }).ToArray();
            var count = CouponModel.Count.WithUnReadFrom(coupons);
            Assert.Equal((6, 3, 1), (count.numCoupons, count.numVisibleCoupons, count.numUnreadCoupons));
            count = CouponModel.Count.From(coupons);
            Assert.Equal((6, 3, 0), (count.numCoupons, count.numVisibleCoupons, count.numUnreadCoupons));
        }

        [Fact]
        public void MasterRepositoriesFindTheShippedRows()
        {
            var agents = AgentMasterRepository.instance;
            Assert.Equal(new[] { "a01", "a02" }, agents.FindAll().Select(a => a.id).OrderBy(id => id));
            Assert.Equal("コトハ", agents.FindById("a01").name);
            Assert.Null(agents.FindById("a09"));

            var talks = AgentLocalTalkMasterRepository.instance;
            Assert.All(talks.FindBy("a02"), m => Assert.Equal("a02", m.agentId));
            Assert.Null(talks.FindBy("a09"));
            Assert.Empty(talks.FindBy("a09", Situation.DEFAULT));
            foreach (Situation s in Enum.GetValues(typeof(Situation)))
            {
                Assert.All(talks.FindBy("a01", s), m => Assert.Equal(s, m.situation));
                Assert.NotEmpty(talks.FindBy("a01", s));
            }

            var presets = AITalkPresetMasterRepository.instance;
            Assert.Equal(("kotoha", 0), (presets.FindBy("a01").preset.name, presets.FindBy("a01").emotionType));
            Assert.Equal(1f, presets.FindBy("a02", 2).preset.emotion.sadness);
            Assert.Null(presets.FindBy("a01", 9));
            Assert.Contains("null AITalkPresetMaster : a01-9", _world.Screen);
        }
    }
}
