using System;
using System.Text.RegularExpressions;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The stage as the start builds it, driven by console commands.</summary>
    public abstract class StageWorld : IDisposable
    {
        protected readonly TestWorld _w = new TestWorld();

        public void Dispose() { _w.Dispose(); }

        /// <summary>A user who agreed to the terms and chose a01 (talk tips seen unless asked) enters the stage, which
        /// logs in; waits until the downloaded background is up and the input is usable.</summary>
        protected void Enter(bool tipsSeen = true, float firstTalk = 600f, int interval = 600)
        {
            var user = App.instance.user;
            new AgreeTermsUseCase().Execute(user).Subscribe();
            new ApplyAgentUseCase().Execute(AgentMasterRepository.instance.FindById("a01")).Subscribe();
            var options = App.instance.option;
            options.agentOptions.firstTalkDelaySeconds = firstTalk;
            options.agentOptions.talkIntervalSeconds = interval;
            new OptionsStore().Save(options);
            if (tipsSeen)
            {
                new ApplyTutorialtalkTips().Execute();
            }
            _w.Load("StageScene");
            Wait("[fsm StageScene] " + (tipsSeen ? "Talk" : "Tutorial"));
            Wait(() => UnityEngine.Object.FindObjectOfType<UITalkBgCover>() == null);
            Wait(() => Usable("sendButton"));
        }

        /// <summary>Runs frames until the text is on the screen, or the condition holds; fails showing the screen.</summary>
        protected void Wait(string text, float seconds = 30f) { Wait(() => _w.Screen.Contains(text), seconds); }

        protected void Wait(Func<bool> cond, float seconds = 30f)
        {
            Assert.True(_w.Until(cond, seconds), "waited in vain; screen ends:\n" + _w.Screen.Substring(Math.Max(0, _w.Screen.Length - 3000)));
        }

        protected static bool Usable(string name)
        {
            var button = GameObject.Find(name)?.GetComponent<Button>();
            return button != null && button.interactable;
        }

        protected void Say(string text)
        {
            _w.Do("type inputField " + text);
            _w.Do("click sendButton");
        }

        protected int Count(string text) { return Regex.Matches(_w.Screen, Regex.Escape(text)).Count; }

        protected static TalkModel Latest => UnityEngine.Object.FindObjectOfType<Actor>().data.latestTalk;
    }

    /// <summary>The stage's jobs.</summary>
    public class StageTests : StageWorld
    {
        [Fact]
        public void ATypedLineGetsTheRepliesWithVoiceMotionLogAndLevel()
        {
            Enter();
            Say("hello");
            Wait("[text userMessage] hello");
            Wait("[text agentMessage] 「hello」だね。");
            var reply = _w.Screen.Substring(_w.Screen.IndexOf("[text userMessage] hello"));
            Assert.Contains("POST : http://127.0.0.1:8765/voice/speech", reply);
            Assert.Matches(@"\[sound\] \S+ [0-9.]+s volume", reply);
            Assert.Contains("Play : motion", reply);
            Assert.Equal("「hello」だね。", Latest.data.saying);
            Wait(() => new LevelHeartsStore().Load() == 1);
            Wait(() => Usable("sendButton"));
        }

        [Fact]
        public void AServerErrorShowsItsDialogAndRestoresTheInput()
        {
            Enter();
            App.instance.user.userToken = "forgotten";   // a token the server does not know (e.g. after its restart)
            Say("hello");
            Wait("[dialog] 認証エラー");
            Assert.Equal("hello", UnityEngine.Object.FindObjectOfType<UIInputField>().text);
            _w.Do("ok");
            Assert.True(Usable("sendButton"));
        }

        [Fact]
        public void TheFirstTalkComesAfterLoginThenTheIdleTalkPausedWhileTypingAndOverlays()
        {
            Enter(firstTalk: 3f, interval: 20);
            Wait("* Interval Talk : 3[sec]", 10f);
            Wait("* Interval Talk : 20[sec]", 30f);
            Wait(() => Usable("sendButton"));
            _w.Do("click inputField");
            var talks = Count("/api/talk");
            _w.Do("wait 45");
            Assert.Equal(talks, Count("/api/talk"));
            _w.Do("cancel");
            Wait(() => Count("/api/talk") > talks, 25f);
            Wait(() => Usable("sendButton"));
            _w.Do("click preferenceButton");
            Wait("[fsm StageScene] PreferenceFromTalk");
            talks = Count("/api/talk");
            _w.Do("wait 45");
            Assert.Equal(talks, Count("/api/talk"));
        }

        [Fact]
        public void ALocalNotificationOfAReminderBringsItsTalk()
        {
            Enter();
            Say("reminder 歯医者");
            Wait("* ReminderUpdatedCommand");
            var id = Regex.Match(_w.Screen, "\"id\":([0-9]+),\"title\":\"リマインダー\",\"text\":\"reminder 歯医者\"").Groups[1].Value;
            Wait(() => Usable("sendButton"));
            _w.Do("send [Native] OnReceiveLocalNotification {\"ReminderModel\":" + id + "}");
            Wait("\"reminderIds\":[" + id + "]");
            Wait("[text agentMessage] リマインダーの時間だよ。reminder 歯医者");
        }

        [Fact]
        public void TheKeyboardSlidesTheLogAndPlaysTheWakeOrSleepLine()
        {
            Enter();
            var log = (RectTransform)UnityEngine.Object.FindObjectOfType<UITalkLogBox>().transform;
            var bottom = log.offsetMin.y;
            _w.Do("click inputField");
            Wait(() => log.offsetMin.y == bottom + Screen.height / 4);
            Assert.Equal("あ、おはよう！何か話そう？", Latest.data.saying);
            _w.Do("type inputField おやすみ");
            _w.Do("ok");   // the keyboard's done key sends
            Wait(() => log.offsetMin.y == bottom);
            Wait("[text agentMessage] おやすみなさい。また明日ね。");
            Wait(() => Usable("sendButton"));
            _w.Do("click inputField");
            Wait(() => Latest.data.saying == "むにゃむにゃ……");
            _w.Do("cancel");
            Wait(() => log.offsetMin.y == bottom);
        }

        [Fact]
        public void ATapOrFlickOnTheCharacterPlaysTheLineOfThePartTouched()
        {
            Enter();
            _w.Do("tap 540 1440");   // the face
            Wait("[text agentMessage] ほっぺはくすぐったいよ〜");
            _w.Do("flick 540 1630");   // the top of the head
            Wait("[text agentMessage] わわっ、髪が乱れちゃう！");
            _w.Do("tap 540 100");   // on the input box: the UI takes it
            _w.Do("wait 3");
            Assert.Equal(2, Count("[log] Reaction :"));
        }

        [Fact]
        public void TheCameraFramesTheFaceZoomsOnAPinchAndTilts()
        {
            Enter();
            var camera = Camera.main.transform;
            Assert.Equal(0.42f - 1.15f, camera.position.y, 3);
            _w.Do("pinch 500");
            Assert.Equal(-3f, camera.position.z, 3);
            _w.Do("drag 0 -2");
            _w.Do("wait 0.1");   // while the finger moves down, the eyes follow it
            Assert.True(UnityEngine.Object.FindObjectOfType<Main.Live2D.v2.SimpleModel>().live2DModel.getParamFloat("ParamEyeBallY") < -0.1f);
            _w.Do("wait 0.5");
            Assert.Equal(0.5f, camera.position.y, 3);
            _w.Do("pinch -5000");
            Assert.Equal(-4f, camera.position.z, 3);
        }

        [Fact]
        public void TheTalkLogScreenShowsTheHistoryAndChatsAndSwitchesBack()
        {
            Enter();
            Say("hello");
            Wait(() => Usable("sendButton") && Count("[text agentMessage] 「hello」だね。") == 1);
            _w.Do("click talkLogButton");
            Wait("[fsm StageScene] TalkLog");
            Wait("/api/talk_log");
            Wait(() => Count("[text agentMessage] 「hello」だね。") == 2);
            Wait(() => Usable("sendButton"));
            Say("again");
            Wait("[text agentMessage] 「again」だね。");
            _w.Do("click couponButton");   // the overlays open from the log view and close back to it
            Wait("[fsm StageScene] CouponFromTalkLog");
            Wait(() => GameObject.Find("couponTop") != null);
            _w.Do("click couponTop");
            Wait(() => Count("[fsm StageScene] TalkLog\n") == 2);
            _w.Do("click preferenceButton");
            Wait("[fsm StageScene] PreferenceFromTalkLog");
            Wait(() => GameObject.Find("preferenceBack") != null);
            _w.Do("click preferenceBack");
            Wait(() => Count("[fsm StageScene] TalkLog\n") == 3);
            _w.Do("click talkButton");
            Wait(() => Count("[fsm StageScene] Talk\n") == 2);
        }

        [Fact]
        public void TheDownloadedBackgroundComesUnderItsCoverAndLoadingIndicator()
        {
            Enter();
            var screen = _w.Screen;
            Assert.Contains("GET : http://127.0.0.1:8765/images/background.png", screen);
            var background = GameObject.Find("backgroundContainer").transform.GetChild(0).GetComponent<SpriteRenderer>();
            Assert.Equal("imageHolder(Clone)", background.name);
            Assert.True(background.sprite.texture.width > 2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UILoadingIndicator>());
        }

        [Fact]
        public void TheAppsOwnNightBackgroundWhenTheServerHasNoImage()
        {
            TestWorld.Admin("normal", "night");
            try
            {
                Enter();
            }
            finally
            {
                TestWorld.Admin("normal", "image");
            }
            Assert.DoesNotContain("/images/background.png", _w.Screen);
            Assert.Equal("NightTime(Clone)", GameObject.Find("backgroundContainer").transform.GetChild(0).name);
        }

        [Fact]
        public void TheTalkTipsShowTheFirstTimeOnly()
        {
            Enter(tipsSeen: false, firstTalk: 3f);
            _w.Do("wait 5");
            Assert.Equal(0, Count("* Interval Talk"));   // no talk under the tips: the first comes once they close
            _w.Do("click tipsBackground");
            Wait(() => Count("[fsm StageScene] Talk\n") == 2);
            Wait("* Interval Talk : 3[sec]", 5f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TalkTutorialTipsView>());
            _w.Load("StageScene");
            Wait(() => Count("[fsm StageScene] Talk\n") == 3);
            Assert.Equal(1, Count("[fsm StageScene] Tutorial"));
        }

        [Fact]
        public void TheHeaderShowsTheCouponBadgeAndOpensCouponsAndPreferences()
        {
            Enter();
            Assert.Contains("[text couponBadge] 2", _w.Screen);
            _w.Do("click couponButton");
            Wait("[fsm StageScene] CouponFromTalk");
            Wait(() => GameObject.Find("couponTop") != null);
            _w.Do("click couponTop");
            Wait(() => Count("[fsm StageScene] Talk\n") == 2);
            _w.Do("click preferenceButton");
            Wait("[fsm StageScene] PreferenceFromTalk");
            Wait(() => GameObject.Find("preferenceBack") != null);
            _w.Do("click preferenceBack");
            Wait(() => Count("[fsm StageScene] Talk\n") == 3);
        }

        [Fact]
        public void ARestartWithASessionReloadsTheLastLines()
        {
            Enter();
            Say("hello");
            Wait(() => Usable("sendButton") && Count("[text agentMessage] 「hello」だね。") == 1);
            var token = App.instance.user.userToken;
            _w.Dispose();
            using (var again = new TestWorld())
            {
                var user = App.instance.user;
                user.userToken = token;
                user.mainAgentId = "a01";
                user.terms = 1;
                new UserStore().Save(user);
                new ApplyTutorialtalkTips().Execute();
                new StartUpStore().Save(1);
                again.Load("StageScene");
                Assert.True(again.Until("/api/talk_log"));
                Assert.True(again.Until("[text userMessage] hello"));
                Assert.True(again.Until("[text agentMessage] 「hello」だね。"));
                Assert.Equal(0, new StartUpStore().Load());
            }
        }
    }
}
