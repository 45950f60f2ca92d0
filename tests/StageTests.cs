/*
 * Drives the stage scene end to end through a TestWorld: typed lines and their replies, a server
 * error, the first and idle talk, reminders, the keyboard, touches on the character, the camera,
 * the talk log screen, the background, the tips and a restart. Most tests start from EnterStage,
 * act through console commands, and wait on the captured screen text, the scene's objects or the
 * saved stores. Waits run simulated frames, so the long waits here take frames, not real seconds.
 */
using System;
using System.Text.RegularExpressions;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The stage's jobs.</summary>
    public class StageTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() { _w.Dispose(); }

        [Fact]
        public void ATypedLineGetsTheRepliesWithVoiceMotionLogAndLevel()
        {
            _w.EnterStage();
            _w.Say("hello");
            _w.Wait("[text userMessage] hello");
            _w.Wait("[text agentMessage] 「hello」だね。");
            // Only text after the user's line is searched, so output from entering the stage
            // cannot meet these checks.
            var reply = _w.Screen.Substring(_w.Screen.IndexOf("[text userMessage] hello"));
            Assert.Contains("POST : http://127.0.0.1:8765/voice/speech", reply);
            // A sound line with a clip name and a length in seconds.
            Assert.Matches(@"\[sound\] \S+ [0-9.]+s volume", reply);
            Assert.Contains("Play : motion", reply);
            Assert.Equal("「hello」だね。", TestWorld.Latest.data.saying);
            // One exchange brings the saved hearts to 1; the wait lets the save land some frames
            // later.
            _w.Wait(() => new LevelHeartsStore().Load() == 1);
            // The send button turning usable again marks the end of the reply.
            _w.Wait(() => TestWorld.Usable("sendButton"));
        }

        [Fact]
        public void AServerErrorShowsItsDialogAndRestoresTheInput()
        {
            _w.EnterStage();
            App.instance.user.userToken = "forgotten";   // a token the server does not know (e.g. after its restart)
            _w.Send("hello");
            _w.Wait("[dialog] 認証エラー");
            // The unsent text is put back in the input field.
            Assert.Equal("hello", UnityEngine.Object.FindObjectOfType<UIInputField>().text);
            _w.Do("ok");
            Assert.True(TestWorld.Usable("sendButton"));
        }

        [Fact]
        public void TheFirstTalkComesAfterLoginThenTheIdleTalkPausedWhileTypingAndOverlays()
        {
            _w.EnterStage(firstTalk: 3f, interval: 20);
            // The first talk logs its 3 second delay, and the next one the 20 second interval.
            _w.Wait("* Interval Talk : 3[sec]", 10f);
            _w.Wait("* Interval Talk : 20[sec]", 30f);
            _w.Wait(() => TestWorld.Usable("sendButton"));
            _w.Do("click inputField");
            // Talk requests are counted while the input field has focus; 45 seconds is more than
            // twice the interval, yet none are added.
            var talks = _w.Count("/api/talk");
            _w.Do("wait 45");
            Assert.Equal(talks, _w.Count("/api/talk"));
            _w.Do("cancel");
            // Cancelling the keyboard lets the idle talk come again within 25 seconds.
            _w.Wait(() => _w.Count("/api/talk") > talks, 25f);
            _w.Wait(() => TestWorld.Usable("sendButton"));
            _w.Do("click preferenceButton");
            _w.Wait("[fsm StageScene] PreferenceFromTalk");
            // The idle talk also stays paused while the preference overlay is open over the talk.
            talks = _w.Count("/api/talk");
            _w.Do("wait 45");
            Assert.Equal(talks, _w.Count("/api/talk"));
        }

        [Fact]
        public void ALocalNotificationOfAReminderBringsItsTalk()
        {
            _w.EnterStage();
            _w.Say("reminder 歯医者");
            _w.Wait("* ReminderUpdatedCommand");
            var id = Regex.Match(_w.Screen, "\"id\":([0-9]+),\"title\":\"リマインダー\",\"text\":\"reminder 歯医者\"").Groups[1].Value;
            _w.Wait(() => TestWorld.Usable("sendButton"));
            // Sent only after the talk is over, so the notification is handled at once.
            _w.Do("send [Native] OnReceiveLocalNotification {\"ReminderModel\":" + id + "}");
            // The talk request names the reminder's id.
            _w.Wait("\"reminderIds\":[" + id + "]");
            _w.Wait("[text agentMessage] リマインダーの時間だよ。reminder 歯医者");
        }

        [Fact]
        public void TheKeyboardSlidesTheLogAndPlaysTheWakeOrSleepLine()
        {
            _w.EnterStage();
            var log = (RectTransform)UnityEngine.Object.FindObjectOfType<UITalkLogBox>().transform;
            var bottom = log.offsetMin.y;
            _w.Do("click inputField");
            // Opening the keyboard lifts the log box's bottom by a quarter of the screen height,
            // and the agent says a wake line.
            _w.Wait(() => log.offsetMin.y == bottom + Screen.height / 4);
            Assert.Equal("あ、おはよう！何か話そう？", TestWorld.Latest.data.saying);
            _w.Do("type inputField おやすみ");
            _w.Do("ok");   // the keyboard's done key sends
            _w.Wait(() => log.offsetMin.y == bottom);
            _w.Wait("[text agentMessage] おやすみなさい。また明日ね。");
            _w.Wait(() => TestWorld.Usable("sendButton"));
            _w.Do("click inputField");
            // After the goodnight line, focusing the input plays a sleepy line instead.
            _w.Wait(() => TestWorld.Latest.data.saying == "むにゃむにゃ……");
            _w.Do("cancel");
            _w.Wait(() => log.offsetMin.y == bottom);
        }

        [Fact]
        public void ATapOrFlickOnTheCharacterPlaysTheLineOfThePartTouched()
        {
            _w.EnterStage();
            _w.Do("tap 540 1440");   // the face
            _w.Wait("[text agentMessage] ほっぺはくすぐったいよ〜");
            _w.Do("flick 540 1630");   // the top of the head
            _w.Wait("[text agentMessage] わわっ、髪が乱れちゃう！");
            _w.Do("tap 540 100");   // on the input box: the UI takes it
            _w.Do("wait 3");
            // Exactly two reactions are logged, one for the face and one for the head; the tap on
            // the input box gives none.
            Assert.Equal(2, _w.Count("[log] Reaction :"));
        }

        [Fact]
        public void TheCameraFramesTheFaceZoomsOnAPinchAndTilts()
        {
            _w.EnterStage();
            var camera = Camera.main.transform;
            Assert.Equal(0.42f - 1.15f, camera.position.y, 3);
            // A pinch of 500 leaves the camera at z -3, and one of -5000 leaves it at -4.
            _w.Do("pinch 500");
            Assert.Equal(-3f, camera.position.z, 3);
            _w.Do("drag 0 -2");
            _w.Do("wait 0.1");   // while the finger moves down, the eyes follow it
            // While the drag runs, the model's eyes look down.
            Assert.True(UnityEngine.Object.FindObjectOfType<Main.Live2D.v2.SimpleModel>().live2DModel.getParamFloat("ParamEyeBallY") < -0.1f);
            _w.Do("wait 0.5");
            // Half a second later the camera has tilted to a height of 0.5.
            Assert.Equal(0.5f, camera.position.y, 3);
            _w.Do("pinch -5000");
            Assert.Equal(-4f, camera.position.z, 3);
        }

        [Fact]
        public void TheTalkLogScreenShowsTheHistoryAndChatsAndSwitchesBack()
        {
            _w.EnterStage();
            _w.Say("hello");
            // The reply counted once is the base for the log view's reload, which prints it a
            // second time.
            _w.Wait(() => TestWorld.Usable("sendButton") && _w.Count("[text agentMessage] 「hello」だね。") == 1);
            _w.Do("click talkLogButton");
            _w.Wait("[fsm StageScene] TalkLog");
            _w.Wait("/api/talk_log");
            _w.Wait(() => _w.Count("[text agentMessage] 「hello」だね。") == 2);
            _w.Wait(() => TestWorld.Usable("sendButton"));
            _w.Say("again");
            _w.Wait("[text agentMessage] 「again」だね。");
            _w.Do("click couponButton");   // the overlays open from the log view and close back to it
            _w.Wait("[fsm StageScene] CouponFromTalkLog");
            _w.Wait(() => GameObject.Find("couponTop") != null);
            _w.Do("click couponTop");
            // Each return to the log view prints its state again: on entry, after the coupon list
            // closes, and after the preferences close.
            _w.Wait(() => _w.Count("[fsm StageScene] TalkLog\n") == 2);
            _w.Do("click preferenceButton");
            _w.Wait("[fsm StageScene] PreferenceFromTalkLog");
            _w.Wait(() => GameObject.Find("preferenceBack") != null);
            _w.Do("click preferenceBack");
            _w.Wait(() => _w.Count("[fsm StageScene] TalkLog\n") == 3);
            _w.Do("click talkButton");
            // The trailing newline keeps the count of "Talk" from also matching "TalkLog" lines.
            _w.Wait(() => _w.Count("[fsm StageScene] Talk\n") == 2);
        }

        [Fact]
        public void TheDownloadedBackgroundComesUnderItsCoverAndLoadingIndicator()
        {
            _w.EnterStage();
            var screen = _w.Screen;
            Assert.Contains("GET : http://127.0.0.1:8765/images/background.png", screen);
            // The first child of the background container is the holder made for the downloaded
            // image.
            var background = GameObject.Find("backgroundContainer").transform.GetChild(0).GetComponent<SpriteRenderer>();
            Assert.Equal("imageHolder(Clone)", background.name);
            // A texture wider than 2 pixels shows the image has loaded.
            Assert.True(background.sprite.texture.width > 2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UILoadingIndicator>());
        }

        [Fact]
        public void AFailedBackgroundDownloadStillLiftsTheCoverAndTheLoadingIndicator()
        {
            _w.TitleIdle();
            App.instance.user.login.imageUrl = "http://127.0.0.1:8765/missing/background.png";
            // The stage's setup is done by hand here instead of through EnterStage, so that the
            // login's image URL can be changed before the stage loads.
            new ApplyAgentUseCase().Execute(AgentMasterRepository.instance.FindById("a01")).Subscribe();
            new ApplyTutorialtalkTips().Execute();
            _w.Load("StageScene");
            _w.Wait("GET : http://127.0.0.1:8765/missing/background.png");
            // Even when the download fails, the cover and the loading indicator go away and the
            // input becomes usable.
            _w.Wait(() => TestWorld.Find<UILoadingIndicator>() == null && TestWorld.Find<UITalkBgCover>() == null && TestWorld.Usable("sendButton"));
        }

        [Fact]
        public void TheAppsOwnNightBackgroundWhenTheServerHasNoImage()
        {
            TestWorld.Admin("normal", "night");
            try
            {
                _w.EnterStage();
            }
            finally
            {
                // Setting the background back in finally gives later tests the downloaded image
                // even if entering the stage fails.
                TestWorld.Admin("normal", "image");
            }
            Assert.DoesNotContain("/images/background.png", _w.Screen);
            // With no image from the server, nothing is downloaded and the background is the app's
            // own night prefab.
            Assert.Equal("NightTime(Clone)", GameObject.Find("backgroundContainer").transform.GetChild(0).name);
        }

        [Fact]
        public void TheTalkTipsShowTheFirstTimeOnly()
        {
            _w.EnterStage(tipsSeen: false, firstTalk: 3f);
            _w.Do("wait 5");
            Assert.Equal(0, _w.Count("* Interval Talk"));   // no talk under the tips: the first comes once they close
            _w.Do("click tipsBackground");
            _w.Wait(() => _w.Count("[fsm StageScene] Talk\n") == 2);
            // The first talk's 3 second delay starts only when the tips close.
            _w.Wait("* Interval Talk : 3[sec]", 5f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TalkTutorialTipsView>());
            _w.Load("StageScene");
            _w.Wait(() => _w.Count("[fsm StageScene] Talk\n") == 3);
            // Reloading the stage goes straight to Talk, and the Tutorial state has been entered
            // only once, so the tips were saved as seen.
            Assert.Equal(1, _w.Count("[fsm StageScene] Tutorial"));
        }

        [Fact]
        public void ARestartWithASessionReloadsTheLastLines()
        {
            _w.EnterStage();
            _w.Say("hello");
            _w.Wait(() => TestWorld.Usable("sendButton") && _w.Count("[text agentMessage] 「hello」だね。") == 1);
            var token = App.instance.user.userToken;
            // Disposing resets the engine, and the new world clears the singletons and
            // PlayerPrefs, so the user and the first session's token are saved back by hand.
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
                // Until returns whether the text came within 30 simulated seconds; the earlier
                // lines come back through the talk log request.
                Assert.True(again.Until("/api/talk_log"));
                Assert.True(again.Until("[text userMessage] hello"));
                Assert.True(again.Until("[text agentMessage] 「hello」だね。"));
                // The start-up flag saved as 1 reads 0 once the stage has loaded.
                Assert.Equal(0, new StartUpStore().Load());
            }
        }
    }
}
