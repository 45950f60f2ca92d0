using System;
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

        /// <summary>
        /// Null when no Root object is there, as while another scene is loaded.
        /// </summary>
        static string State => GameObject.Find("Root")?.GetComponent<PlayMakerFSM>().ActiveStateName;

        void WaitState(string state, float seconds = 30f) { _w.Wait(() => State == state, seconds); }

        void ToOpening()
        {
            _w.Load("TitleScene");
            // A saved agreement skips the terms, so either the agree button or the Opening state
            // ends the wait.
            _w.Wait(() => GameObject.Find("agreeButton") != null || State == "Opening");
            if (State == "Terms")
            {
                _w.Click("agreeButton");
            }
            WaitState("Opening");
        }

        [Fact]
        public void SplashThenTermsWithTheirPagesAndTheAgreementIsSavedAndSkippedNextStart()
        {
            _w.Load("TitleScene");
            WaitState("Terms");
            // Splash was entered before Terms.
            Assert.Contains("[fsm Root] Splash", _w.Screen);
            _w.Wait("[sound] bgmAudioClip");
            _w.Click("termsButton");
            _w.Wait("[web] http://127.0.0.1:8765/terms");
            _w.Click("webBack");
            Assert.Null(GameObject.Find("webBack"));
            _w.Click("policyButton");
            _w.Wait("[web] http://127.0.0.1:8765/policy");
            _w.Click("webBack");
            _w.Click("agreeButton");
            WaitState("Opening");
            Assert.Null(GameObject.Find("agreeButton"));
            // The agreement is saved as terms 1 in the user JSON kept in PlayerPrefs.
            Assert.Contains("\"terms\":1", PlayerPrefs.GetString("user"));

            _w.Load("TitleScene");
            // On the next load the saved agreement is logged and the title goes straight to
            // Opening.
            _w.Wait("* 利用規約同意済み");
            WaitState("Opening");
        }

        [Fact]
        public void OpeningPlaysAndOnlyATapAfterItEndsGoesOn()
        {
            ToOpening();
            _w.Do("wait 5");
            // A tap 5 seconds into the opening is ignored, and the state stays Opening.
            _w.Do("tap 10 10");
            _w.Do("wait 1");
            Assert.Equal("Opening", State);
            _w.Do("wait 10");
            _w.Do("tap 10 10");
            // After 15 seconds in all the opening has ended, and a tap moves to Login within 2
            // seconds.
            WaitState("Login", 2f);
        }

        [Fact]
        public void LoginShowsTheLoadingIndicatorAndRetriesAfterTheErrorDialog()
        {
            var settings = ApiSettings.data;
            var baseUrl = settings.baseUrl;
            // With this base URL the first login fails; it is set back in finally before the
            // dialog's ok, so the retry reaches the server.
            settings.baseUrl = "http://127.0.0.1:9/api";
            try
            {
                ToOpening();
                _w.Click("skipButton");
                _w.Wait("[dialog] 通信に失敗しました");
                // The loading indicator stays up under the error dialog.
                Assert.NotNull(GameObject.Find("LoadingImage"));
            }
            finally { settings.baseUrl = baseUrl; }
            _w.Do("ok");
            _w.Wait("[dialog] コンテンツダウンロード");
            // Login is entered twice, once for the failed try and once for the retry.
            Assert.Equal(2, _w.Count("[fsm Root] Login"));
            Assert.NotNull(App.instance.user.login);
        }

        [Fact]
        public void StickerPromptCancelGoesOnOkDownloadsAndSavesAndTheSameVersionAsksNoMore()
        {
            _w.TitleIdle();
            // Declining the download leaves the saved download version at 0.
            Assert.Equal(0, new DownloadStore().Load());

            ToOpening();
            _w.Click("skipButton");
            _w.Wait(() => _w.Count("[dialog] コンテンツダウンロード") == 2);
            _w.Do("ok");
            WaitState("Idle");
            Assert.Equal(1, new DownloadStore().Load());
            // The downloaded bundle holds the stamp_1 sprites.
            Assert.NotEmpty(AssetBundleModel.instance.assetBundle.LoadAssetWithSubAssets<Sprite>("stamp_1"));

            ToOpening();
            _w.Click("skipButton");
            WaitState("Idle");
            // A third start with the saved version does not ask again, so the prompt count stays
            // at 2.
            Assert.Equal(2, _w.Count("[dialog] コンテンツダウンロード"));
        }

        [Fact]
        public void IdleBoxNewsBadgeNewsPageCouponListAndStart()
        {
            _w.TitleIdle();
            // The first idle box shows the NEW badge and opens the news page, which webBack
            // closes.
            _w.Wait("[text numberText] NEW");
            _w.Click("webBack");
            _w.Click("newsbutton");
            // Opening the news saves a 14 digit value starting with 20 and removes the badge.
            Assert.Matches("^20[0-9]{12}$", new NewsStore().Load());
            Assert.Null(GameObject.Find("numberText"));
            _w.Wait(() => _w.Count("[web] http://127.0.0.1:8765/news") == 2);
            _w.Click("webBack");

            _w.Click("couponbutton");
            _w.Wait("[text headerTitle] クーポン一覧");
            Assert.Equal("Coupon", State);
            _w.Click("couponTop");
            WaitState("Idle");

            _w.Click("startButton");
            WaitState("AgentSelect");
            Assert.Null(GameObject.Find("startButton"));

            ToOpening();   // a second start: no news since the last login, so no news page
            _w.Click("skipButton");
            _w.Wait(() => _w.Count("[dialog] コンテンツダウンロード") == 2);
            _w.Do("cancel");
            WaitState("Idle");
            // The news page count stays at 2.
            Assert.Equal(2, _w.Count("[web] http://127.0.0.1:8765/news"));
        }

        [Fact]
        public void StartLogsInAgainWhenLoggedOutAndGoesToTheStageWithAMainAgent()
        {
            _w.TitleIdle();
            _w.Click("webBack");
            // With the login cleared, start logs in again and the download prompt appears a second
            // time.
            App.instance.user.login = null;
            _w.Click("startButton");
            _w.Wait(() => _w.Count("[dialog] コンテンツダウンロード") == 2);
            Assert.Equal(2, _w.Count("POST : http://127.0.0.1:8765/api/login"));
            _w.Do("cancel");
            WaitState("Idle");

            // With a main agent, start moves to the stage instead of agent selection.
            App.instance.user.mainAgentId = "a01";
            _w.Click("startButton");
            _w.Wait("[scene] StageScene");
            Assert.Contains("[fsm Root] GoStage", _w.Screen);
            _w.Wait("StartUp : 1");
        }

        [Fact]
        public void MaintenanceShowsTheDialogThenTheMaintenanceLoop()
        {
            TestWorld.Admin("maintenance");
            try
            {
                ToOpening();
                _w.Click("skipButton");
                _w.Wait(() => PlatformDialog.Showing != null);
                _w.Do("ok");
                WaitState("Maintenance");
                // The loading indicator is gone in the maintenance state.
                Assert.Null(GameObject.Find("LoadingImage"));
                _w.Do("ok");
                _w.Wait("[fsm Root] MaintenanceLoop");
                Assert.Equal("Maintenance", State);
                // The second ok enters MaintenanceLoop, which returns to Maintenance and shows the
                // maintenance message again.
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
                _w.Click("skipButton");
                _w.Wait(() => PlatformDialog.Showing != null);
                _w.Do("ok");
                WaitState("ForceUpdate");
                _w.Wait("[web] http://www.store.example/");
                // The store page has no back button, so it cannot be closed.
                Assert.Null(GameObject.Find("webBack"));
            }
            finally { TestWorld.Admin("normal"); }
        }

        [Fact]
        public void FatalErrorInTheStageLogsOutAndLoadsTheTitle()
        {
            _w.EnterStage();
            // The server is switched to maintenance only after the stage is up, so the failure
            // comes on the next send.
            TestWorld.Admin("maintenance");
            try
            {
                _w.Do("type inputField hello");
                _w.Click("sendButton");
                _w.Wait("[scene] TitleScene");
                // The login is cleared, so the title logs in again after skip, and the maintenance
                // dialog appears.
                Assert.Null(App.instance.user.login);
                WaitState("Opening");
                _w.Click("skipButton");
                _w.Wait(() => PlatformDialog.Showing != null);
            }
            finally { TestWorld.Admin("normal"); }
        }
    }
}
