using System;
using System.Linq;
using System.Text.RegularExpressions;
using Main;
using Main.Command;
using Main.DataSource;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stage scene entered by a user who agreed to the terms, chose a01 and saw the talk tips (no first talk; the
    /// idle talk after the given seconds), with the sticker bundle downloaded if asked and a saved level.
    /// </summary>
    public class Stage : TestWorld
    {
        public Stage(bool stickers = false, int level = 1, int interval = 600)
        {
            new AgreeTermsUseCase().Execute(App.instance.user).Subscribe();
            new ApplyAgentUseCase().Execute(AgentMasterRepository.instance.FindById("a01")).Subscribe();
            new ApplyTutorialtalkTips().Execute();
            var options = App.instance.option;
            options.agentOptions.firstTalkDelaySeconds = 600f;
            options.agentOptions.talkIntervalSeconds = interval;
            new OptionsStore().Save(options);
            new LevelValueStore().Save(level);
            if (stickers)
            {
                AssetBundleModel.instance.assetBundle = Stickers();
            }
            Load("StageScene");
            Assert.True(Until("[fsm StageScene] Talk"));
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<UITalkBgCover>() == null && Usable("sendButton")));
        }

        /// <summary>The sticker bundle as the title's download gets it.</summary>
        public static AssetBundle Stickers()
        {
            var request = UnityWebRequestAssetBundle.GetAssetBundle("http://127.0.0.1:8765/assets/stickers.bundle", Hash128.Parse("1"), 0);
            var send = request.SendWebRequest();
            Assert.True(Engine.RunUntil(() => send.isDone, 30f));
            return DownloadHandlerAssetBundle.GetContent(request);
        }

        public static bool Usable(string name)
        {
            var button = GameObject.Find(name)?.GetComponent<Button>();
            return button != null && button.interactable;
        }

        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        public int Count(string text) { return Regex.Matches(Screen, Regex.Escape(text)).Count; }

        /// <summary>Types the line and sends it in one go (no idle talk can come between), then waits for the replies.</summary>
        public void Say(string line)
        {
            Send(line);
            Assert.True(Until(() => Usable("sendButton")), "no reply to " + line);
        }

        public void Send(string line)
        {
            Assert.True(Until(() => Usable("sendButton")));
            Start.ConsoleCommands.Execute("type inputField " + line);
            Start.ConsoleCommands.Execute("click sendButton");
        }
    }

    /// <summary>The commands on the agent's lines, each brought by a keyword to the server stand-in.</summary>
    public class CommandTests
    {
        [Fact]
        public void TheSongLinePlaysThePreviewOverTheMutedBgmAndItsStopSendsTheTuneTalk()
        {
            using var w = new Stage();
            w.Send("song");
            Assert.True(w.Until("[sound] http://127.0.0.1:8765/aac2mp3?url=http://127.0.0.1:8765/preview/1.m4a"));
            Assert.Contains("[text tuneName] Localhost Blues", w.Screen);
            Assert.Contains("[text TrackNameText] Localhost Blues", w.Screen);
            var tune = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.clip.name.Contains("aac2mp3"));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.mute);
            w.Do("wait 1");
            Assert.InRange(tune.volume, 0.1f, 0.25f);   // fading in over 5 s to the BGM volume 0.8
            w.Do("click iTunesLinkButton");
            w.Do("click iTunesButton");
            Assert.Equal(2, w.Count("[url] http://127.0.0.1:8765/store?track=1&app=itunes&at=AFFILIATE_TOKEN"));

            w.Do("click playStopButton");   // before the 8 s preview ends
            Assert.True(w.Until("\"saying\":\"\",\"reminderIds\":[],\"trackCode\":2", 1f));
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.mute);
            Assert.True(w.Until(() => Stage.Find<UITalkTuneBox>() == null && Stage.Usable("sendButton")));
            Assert.DoesNotContain("試聴中", w.Screen.Substring(w.Screen.IndexOf("\"trackCode\":2")));
        }

        [Fact]
        public void TheQuizCoverTakesTheAnswerAndGoesAtTheNextPlainLine()
        {
            using var w = new Stage();
            w.Say("quiz");
            Assert.NotNull(Stage.Find<UITalkQuizCover>());
            Assert.Contains("[text placeholder] 解答中...", w.Screen.Substring(w.Screen.IndexOf("クイズだよ")));
            Assert.False(Stage.Usable("talkLogButtonMode(Clone)"));
            w.Say("2");
            Assert.Null(Stage.Find<UITalkQuizCover>());
            Assert.True(Stage.Usable("talkLogButtonMode(Clone)"));
        }

        static string Latest => Stage.Find<Actor>().data.latestTalk.data.saying;

        [Fact]
        public void SleepStopsTheIdleTalkAndTouchAndTypingGetTheSleepLines()
        {
            using var w = new Stage(interval: 5);
            w.Say("sleep");
            Assert.Contains("[text agentMessage] おやすみなさい。また明日ね。", w.Screen);
            var talks = w.Count("/api/talk\n");
            w.Do("wait 12");
            Assert.Equal(talks, w.Count("/api/talk\n"));
            var sleepLines = AgentLocalTalkMasterRepository.instance.FindBy("a01", Situation.SLEEP).Select(m => m.saying).ToArray();
            for (int i = 0; i < 2; i++)   // a line said while asleep keeps the agent asleep
            {
                w.Do("tap 540 1440");
                Assert.True(w.Until(() => w.Count("[log] Reaction :") == i + 1));
                w.Do("wait 3");
                Assert.Contains(Latest, sleepLines);
            }
            w.Do("click inputField");
            Assert.Contains(Latest, sleepLines);
        }

        [Fact]
        public void TheReminderLineFetchesTheReminders()
        {
            using var w = new Stage();
            w.Say("reminder: tea");
            Assert.True(w.Until("[log] * ReminderUpdatedCommand"));
            Assert.Contains("POST : http://127.0.0.1:8765/api/reminder", w.Screen);
            Assert.Contains("\"text\":\"reminder: tea\"", w.Screen);
        }

        [Fact]
        public void TheEventLineIsTracked()
        {
            using var w = new Stage();
            w.Say("event");
            Assert.Contains("[log] [Repro] Track talk_event {\"eventId\":1}", w.Screen);
        }

        [Fact]
        public void TheSpecialCouponLineRefetchesTheCouponsForTheBadge()
        {
            using var w = new Stage();
            Assert.Contains("[text couponBadge] 2", w.Screen);
            w.Say("coupon please");
            Assert.True(w.Until("[text couponBadge] 3"));
        }

        [Fact]
        public void ACommandIsChosenByItsCodeAndALogLineBringsOnlyTheSong()
        {
            var expected = new[] { null, typeof(SleepCommand), typeof(ReminderUpdatedCommand), typeof(ReproTalkEventTrackingCommand),
                typeof(SpCouponCommand), typeof(QuizCommand), typeof(TuneCommand), null };
            for (int code = 0; code < expected.Length; code++)
            {
                var log = new TalkLogModel { commandCode = code };
                Assert.Equal(expected[code], TalkCommandFactory.CreateFrom(new TalkModel(log))?.GetType());
                Assert.Equal(code == 6 ? typeof(TuneCommand) : null, TalkCommandFactory.CreateFrom(log)?.GetType());
            }
        }
    }
}
