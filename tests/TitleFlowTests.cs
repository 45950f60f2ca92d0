using System;
using System.Text.RegularExpressions;
using Main;
using Main.DataSource;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The title's jobs, each through the title state machine as the start builds it and console commands.</summary>
    public class TitleFlowTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() { _w.Dispose(); }

        static string State => GameObject.Find("Root")?.GetComponent<PlayMakerFSM>().ActiveStateName;

        void Wait(Func<bool> cond, float seconds = 30f) { Assert.True(_w.Until(cond, seconds), "waited in vain; screen:\n" + _w.Screen); }

        void Wait(string text) { Wait(() => _w.Screen.Contains(text)); }

        /// <summary>Clicks the object once it is shown and a moment has passed, as a person does.</summary>
        void Click(string name)
        {
            Wait(() => GameObject.Find(name) != null);
            _w.Do("wait 0.2");
            _w.Do("click " + name);
        }

        void WaitState(string state, float seconds = 30f) { Wait(() => State == state, seconds); }

        int Count(string text) => Regex.Matches(_w.Screen, Regex.Escape(text)).Count;

        void ToOpening()
        {
            _w.Load("TitleScene");
            Wait(() => GameObject.Find("agreeButton") != null || State == "Opening");
            if (State == "Terms")
            {
                Click("agreeButton");
            }
            WaitState("Opening");
        }

        void ToIdle()
        {
            ToOpening();
            Click("skipButton");
            Wait("[dialog] コンテンツダウンロード");
            _w.Do("cancel");
            WaitState("Idle");
        }

        [Fact]
        public void SplashThenTermsWithTheirPagesAndTheAgreementIsSavedAndSkippedNextStart()
        {
            _w.Load("TitleScene");
            WaitState("Terms");
            Assert.Contains("[fsm Root] Splash", _w.Screen);
            Wait("[sound] bgmAudioClip");
            Click("termsButton");
            Wait("[web] http://127.0.0.1:8765/terms");
            Click("webBack");
            Assert.Null(GameObject.Find("webBack"));
            Click("policyButton");
            Wait("[web] http://127.0.0.1:8765/policy");
            Click("webBack");
            Click("agreeButton");
            WaitState("Opening");
            Assert.Null(GameObject.Find("agreeButton"));
            Assert.Contains("\"terms\":1", PlayerPrefs.GetString("user"));

            _w.Load("TitleScene");
            Wait("* 利用規約同意済み");
            WaitState("Opening");
        }

        [Fact]
        public void OpeningPlaysAndOnlyATapAfterItEndsGoesOn()
        {
            ToOpening();
            _w.Do("wait 5");
            _w.Do("tap 10 10");
            _w.Do("wait 1");
            Assert.Equal("Opening", State);
            _w.Do("wait 10");
            _w.Do("tap 10 10");
            WaitState("Login", 2f);
        }

        [Fact]
        public void LoginShowsTheLoadingIndicatorAndRetriesAfterTheErrorDialog()
        {
            var settings = ApiSettings.data;
            var baseUrl = settings.baseUrl;
            settings.baseUrl = "http://127.0.0.1:9/api";
            try
            {
                ToOpening();
                Click("skipButton");
                Wait("[dialog] 通信に失敗しました");
                Assert.NotNull(GameObject.Find("LoadingImage"));
            }
            finally { settings.baseUrl = baseUrl; }
            _w.Do("ok");
            Wait("[dialog] コンテンツダウンロード");
            Assert.Equal(2, Count("[fsm Root] Login"));
            Assert.NotNull(App.instance.user.login);
        }

        [Fact]
        public void StickerPromptCancelGoesOnOkDownloadsAndSavesAndTheSameVersionAsksNoMore()
        {
            ToIdle();
            Assert.Equal(0, new DownloadStore().Load());

            ToOpening();
            Click("skipButton");
            Wait(() => Count("[dialog] コンテンツダウンロード") == 2);
            _w.Do("ok");
            WaitState("Idle");
            Assert.Equal(1, new DownloadStore().Load());
            Assert.NotEmpty(AssetBundleModel.instance.assetBundle.LoadAssetWithSubAssets<Sprite>("stamp_1"));

            ToOpening();
            Click("skipButton");
            WaitState("Idle");
            Assert.Equal(2, Count("[dialog] コンテンツダウンロード"));
        }

        [Fact]
        public void IdleBoxNewsBadgeNewsPageCouponListAndStart()
        {
            ToIdle();
            Wait("[text numberText] NEW");
            Click("webBack");
            Click("newsbutton");
            Assert.Matches("^20[0-9]{12}$", new NewsStore().Load());
            Assert.Null(GameObject.Find("numberText"));
            Wait(() => Count("[web] http://127.0.0.1:8765/news") == 2);
            Click("webBack");

            Click("couponbutton");
            Wait("[text headerTitle] クーポン一覧");
            Assert.Equal("Coupon", State);
            Click("couponTop");
            WaitState("Idle");

            Click("startButton");
            WaitState("AgentSelect");
            Assert.Null(GameObject.Find("startButton"));

            ToOpening();   // a second start: no news since the last login, so no news page
            Click("skipButton");
            Wait(() => Count("[dialog] コンテンツダウンロード") == 2);
            _w.Do("cancel");
            WaitState("Idle");
            Assert.Equal(2, Count("[web] http://127.0.0.1:8765/news"));
        }

        [Fact]
        public void StartLogsInAgainWhenLoggedOutAndGoesToTheStageWithAMainAgent()
        {
            ToIdle();
            Click("webBack");
            App.instance.user.login = null;
            Click("startButton");
            Wait(() => Count("[dialog] コンテンツダウンロード") == 2);
            Assert.Equal(2, Count("POST : http://127.0.0.1:8765/api/login"));
            _w.Do("cancel");
            WaitState("Idle");

            App.instance.user.mainAgentId = "a01";
            Click("startButton");
            Wait("[scene] StageScene");
            Assert.Contains("[fsm Root] GoStage", _w.Screen);
            Wait("StartUp : 1");
        }

        [Fact]
        public void MaintenanceShowsTheDialogThenTheMaintenanceLoop()
        {
            TestWorld.Admin("maintenance");
            try
            {
                ToOpening();
                Click("skipButton");
                Wait(() => PlatformDialog.Showing != null);
                _w.Do("ok");
                WaitState("Maintenance");
                Assert.Null(GameObject.Find("LoadingImage"));
                _w.Do("ok");
                Wait("[fsm Root] MaintenanceLoop");
                Assert.Equal("Maintenance", State);
                Assert.StartsWith("メンテナンス中です", PlatformDialog.Showing);
            }
            finally { TestWorld.Admin("normal"); }
        }

        [Fact]
        public void ForcedUpdateShowsTheStorePageThatCannotBeClosed()
        {
            TestWorld.Admin("update");
            try
            {
                ToOpening();
                Click("skipButton");
                Wait(() => PlatformDialog.Showing != null);
                _w.Do("ok");
                WaitState("ForceUpdate");
                Wait("[web] http://www.store.example/");
                Assert.Null(GameObject.Find("webBack"));
            }
            finally { TestWorld.Admin("normal"); }
        }

        [Fact]
        public void FatalErrorInTheStageLogsOutAndLoadsTheTitle()
        {
            OverlayFlow.Stage(_w);
            TestWorld.Admin("maintenance");
            try
            {
                _w.Do("type inputField hello");
                Click("sendButton");
                Wait("[scene] TitleScene");
                Assert.Null(App.instance.user.login);
                WaitState("Opening");
                Click("skipButton");
                Wait(() => PlatformDialog.Showing != null);
            }
            finally { TestWorld.Admin("normal"); }
        }
    }
}
