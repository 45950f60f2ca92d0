/*
 * Exercises the debug canvases on the title and stage scenes and the analytics hook by clicking,
 * typing and choosing through a TestWorld, then checks PlayerPrefs and the screen transcript. The
 * "user" and "options" prefs hold JSON strings, so checks look for a "key":value fragment inside
 * them. Login comes from NetworkTests through the static using. Dispose puts the static API access
 * type back to LOCAL, because one test switches servers and later tests expect the local one.
 */
using System;
using Develop;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.NetworkTests;

namespace Tests
{
    /// <summary>The debug menu on the title and the stage, and the analytics bridge, driven from the console.</summary>
    public class DevelopTests : IDisposable
    {
        readonly TestWorld _world = new TestWorld();

        public void Dispose()
        {
            ApiSettings.type = ApiSettings.ApiAccessType.LOCAL;
            _world.Dispose();
        }

        // The title with its debug canvas open.
        void TitleMenu()
        {
            _world.Load("TitleScene");
            _world.Do("click menuButton");
        }

        /// <summary>
        /// A missing key reads as an empty string, so a deleted prefs entry compares equal to "".
        /// </summary>
        static string Prefs(string key) => PlayerPrefs.GetString(key, "");

        [Fact]
        public void MenuButtonOpensACanvasAndTurnsIntoAHiddenTapArea()
        {
            TitleMenu();
            Assert.NotNull(GameObject.Find("DevelopMenu").GetComponentInChildren<DebugTitleCanvas>());
            // After 1.2 seconds the menu button's label is empty while the button stays clickable,
            // which turns it into a hidden tap area.
            Engine.RunFor(1.2f);
            Assert.Equal("", GameObject.Find("menuText").GetComponent<Text>().text);
            _world.Do("click menuButton");
            // Clicking the hidden area again opens a second canvas on top of the first rather than
            // toggling it; debugClose then removes one of them.
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<DebugTitleCanvas>().Length);
            _world.Do("click debugClose");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<DebugTitleCanvas>());
        }

        [Fact]
        public void DeleteButtonsClearWhatTheyName()
        {
            TitleMenu();
            // Gives each delete button something to clear: a token and agent id, the tutorial tips
            // and a saved download version of 1.
            App.instance.user.userToken = "token";
            App.instance.user.mainAgentId = "a01";
            new ApplyTutorialtalkTips().Execute();
            new DownloadStore().Save(1);
            _world.Do("click deleteUserTokenButton");
            _world.Do("ok");
            _world.Do("click deleteMainAgentIdButton");
            // After both deletes the saved user JSON holds empty strings for the token and the
            // agent id.
            Assert.Contains("\"userToken\":\"\",\"mainAgentId\":\"\"", Prefs("user"));
            _world.Do("click deleteDoneTutorialButton");
            Assert.Contains("\"talkViewTips\":0", Prefs("options"));
            _world.Do("click deleteAssetBundleButton");
            // The asset bundle delete stores version 0; the -1 default would instead show that the
            // key was missing.
            Assert.Equal(0, PlayerPrefs.GetInt("assetbundle_version", -1));
            _world.Do("click deleteUserDataButton");
            Assert.Contains("\"terms\":0", Prefs("user"));
            _world.Do("click deleteAllDataButton");
            // Deleting all data removes the "user" key entirely, so it reads back as "".
            Assert.Equal("", Prefs("user"));
            // Each delete shows a dialog titled "Delete " followed by its name, one for each of
            // the six buttons pressed.
            foreach (var title in new[] { "User Token", "Main Agent Id", "Tutorial", "Download Contents", "User Data", "All Data" })
            {
                Assert.Contains("[dialog] Delete " + title, _world.Screen);
            }
        }

        [Fact]
        public void CouponAndPreferenceButtonsToggleTheirViews()
        {
            TitleMenu();
            // The coupon view fetches its list, so it needs a logged-in user.
            Login();
            _world.Do("click couponButton");
            Assert.True(_world.Until("[text headerTitle] クーポン一覧"));
            _world.Do("click couponButton");
            Assert.Null(UnityEngine.Object.FindObjectOfType<CouponView>());
            _world.Do("click preferenceButton");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<PreferenceView>());
            _world.Do("click preferenceButton");
            Assert.Null(UnityEngine.Object.FindObjectOfType<PreferenceView>());
        }

        [Fact]
        public void FeatureToggleAndNumberFieldsAreSaved()
        {
            TitleMenu();
            _world.Do("toggle visibleFeatureToggle on");
            Assert.Contains("\"visibleFeature\":true", Prefs("options"));
            // A bad number is logged and changes nothing; the app goes on.
            _world.Do("type numTalkRequestsField abc");
            _world.Do("click numTalkRequestsButton");
            Assert.Contains("[error] FormatException", _world.Screen);
            Assert.DoesNotContain("変更しました", _world.Screen);
            _world.Do("type numTalkRequestsField 7");
            _world.Do("click numTalkRequestsButton");
            // Changing the talk-request count raises a confirmation dialog, which is dismissed
            // with ok before the user prefs are checked.
            _world.Do("ok");
            Assert.Contains("\"numTalkRequests\":7", Prefs("user"));
            _world.Do("type talkIntervalInputField 12");
            _world.Do("click talkIntervalButton");
            Assert.Contains("\"talkIntervalSeconds\":12", Prefs("options"));
            Assert.Contains("[dialog] 変更しました", _world.Screen);
        }

        [Fact]
        public void DropdownsChangeTheMainAgentAndTheServer()
        {
            TitleMenu();
            Login();
            Assert.Contains("[text characterDropdownText] a01", _world.Screen);
            // Choosing index 1 in the character dropdown saves a02 as the main agent.
            _world.Do("choose characterDropdown 1");
            Assert.Contains("\"mainAgentId\":\"a02\"", Prefs("user"));
            _world.Do("choose apiAccessTypeDropDown 1");
            Assert.Contains("[text apiAccessTypeDropDownText] STAGING", _world.Screen);
            // Switching the server clears the current login, so the app must log in again.
            Assert.Null(App.instance.user.login);
            // The next login goes to the chosen server.
            new LoginUseCase().Execute().Subscribe(_ => { }, _ => { });
            // Both handlers are empty because only the outgoing request line in the transcript
            // matters; it must go to the STAGING server's login URL.
            Assert.True(_world.Until("POST : http://127.0.0.1:8766/api/login"));
        }

        [Fact]
        public void StageLogViewerColoursFollowsAndGoesBackToTitle()
        {
            // The stage needs agreed terms, an applied agent and tutorial tips before it loads;
            // these calls set them without going through the title.
            new AgreeTermsUseCase().Execute(App.instance.user).Subscribe();
            new ApplyAgentUseCase().Execute(AgentMasterRepository.instance.FindById("a01")).Subscribe();
            new ApplyTutorialtalkTips().Execute();
            _world.Load("StageScene");
            // Logged before the menu opens, so the viewer must also show entries written earlier,
            // with warnings coloured yellow.
            Debug.LogWarning("careful");
            _world.Do("click menuButton");
            var log = GameObject.Find("logText").GetComponent<Text>();
            Assert.Contains("<color='yellow'>careful", log.text);
            var scroll = GameObject.Find("scrollView").GetComponent<ScrollRect>();
            // Scrolls to the top first; a new error must appear in red and move the view back to
            // Vector2.zero.
            scroll.normalizedPosition = new Vector2(0f, 1f);
            Debug.LogError("broken");
            Assert.Contains("<color='red'>broken", log.text);
            Assert.Equal(Vector2.zero, scroll.normalizedPosition);
            _world.Do("click debugClose");
            Assert.Null(UnityEngine.Object.FindObjectOfType<DebugStageCanvas>());
            _world.Do("click menuButton");
            _world.Do("click titleButton");
            // The title button loads the title scene, which shows up as a [scene] line.
            Assert.True(_world.Until("[scene] TitleScene"));
        }

        [Fact]
        public void AnalyticsReachRepro()
        {
            _world.Load("TitleScene");
            // Waits for the terms agree button, then lets it settle for half a second before
            // clicking.
            Assert.True(_world.Until(() => GameObject.Find("agreeButton") != null));
            _world.Do("wait 0.5");
            _world.Do("click agreeButton");
            // The analytics bridge logs its setup with ReproSettings.TOKEN and tracks the
            // terms-agreement tap as an event.
            Assert.Contains("[Repro] Setup " + ReproSettings.TOKEN, _world.Screen);
            Assert.Contains("[Repro] Track 【タップ】利用規約に同意", _world.Screen);
        }
    }
}
