using System;
using System.Linq;
using Main;
using Main.Command;
using Main.DataSource;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The commands on the agent's lines, each brought by a keyword to the server stand-in.</summary>
    public class CommandTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() { _w.Dispose(); }

        [Fact]
        public void TheSongLinePlaysThePreviewOverTheMutedBgmAndItsStopSendsTheTuneTalk()
        {
            _w.EnterStage();
            _w.Send("song");
            // The m4a preview is played through the server's aac2mp3 address.
            Assert.True(_w.Until("[sound] http://127.0.0.1:8765/aac2mp3?url=http://127.0.0.1:8765/preview/1.m4a"));
            Assert.Contains("[text tuneName] Localhost Blues", _w.Screen);
            Assert.Contains("[text TrackNameText] Localhost Blues", _w.Screen);
            // Single throws unless exactly one playing source has a clip named after aac2mp3, so
            // this also checks that a single tune is playing.
            var tune = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.clip.name.Contains("aac2mp3"));
            // At least one source, the BGM going by the test's name, is muted while the preview
            // plays.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.mute);
            _w.Do("wait 1");
            // A fade to 0.8 over 5 s gives 0.8 × 1/5 = 0.16 after one second; the range leaves
            // room for frame timing.
            Assert.InRange(tune.volume, 0.1f, 0.25f);   // fading in over 5 s to the BGM volume 0.8
            _w.Do("click iTunesLinkButton");
            _w.Do("click iTunesButton");
            // Both buttons open the same store address, so it is counted twice.
            Assert.Equal(2, _w.Count("[url] http://127.0.0.1:8765/store?track=1&app=itunes&at=AFFILIATE_TOKEN"));

            _w.Do("click playStopButton");   // before the 8 s preview ends
            // Stopping sends a talk with empty saying, no reminders and trackCode 2 within one
            // second, and no source stays muted.
            Assert.True(_w.Until("\"saying\":\"\",\"reminderIds\":[],\"trackCode\":2", 1f));
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.mute);
            Assert.True(_w.Until(() => TestWorld.Find<UITalkTuneBox>() == null && TestWorld.Usable("sendButton")));
            // After the tune talk has been sent, the preview label is not shown again.
            Assert.DoesNotContain("試聴中", _w.Screen.Substring(_w.Screen.IndexOf("\"trackCode\":2")));
        }

        [Fact]
        public void TheQuizCoverTakesTheAnswerAndGoesAtTheNextPlainLine()
        {
            _w.EnterStage();
            _w.Say("quiz");
            Assert.NotNull(TestWorld.Find<UITalkQuizCover>());
            // The placeholder is looked for only after the quiz line, so an earlier placeholder
            // text does not count.
            Assert.Contains("[text placeholder] 解答中...", _w.Screen.Substring(_w.Screen.IndexOf("クイズだよ")));
            Assert.False(TestWorld.Usable("talkLogButtonMode(Clone)"));
            // The answer is a plain line, and that line removes the cover and enables the log
            // button again.
            _w.Say("2");
            Assert.Null(TestWorld.Find<UITalkQuizCover>());
            Assert.True(TestWorld.Usable("talkLogButtonMode(Clone)"));
        }

        [Fact]
        public void SleepStopsTheIdleTalkAndTouchAndTypingGetTheSleepLines()
        {
            // With idle talk every 5 s, the 12 s wait would cover two idle talks, yet the request
            // count must not change.
            _w.EnterStage(interval: 5);
            _w.Say("sleep");
            Assert.Contains("[text agentMessage] おやすみなさい。また明日ね。", _w.Screen);
            var talks = _w.Count("/api/talk\n");
            _w.Do("wait 12");
            Assert.Equal(talks, _w.Count("/api/talk\n"));
            var sleepLines = AgentLocalTalkMasterRepository.instance.FindBy("a01", Situation.SLEEP).Select(m => m.saying).ToArray();
            // Each tap must add exactly one reaction log; count i + 1 checks that the taps are not
            // merged or doubled.
            for (int i = 0; i < 2; i++)   // a line said while asleep keeps the agent asleep
            {
                _w.Do("tap 540 1440");
                Assert.True(_w.Until(() => _w.Count("[log] Reaction :") == i + 1));
                _w.Do("wait 3");
                Assert.Contains(TestWorld.Latest.data.saying, sleepLines);
            }
            // Opening the input field while asleep also gives one of a01's sleep lines.
            _w.Do("click inputField");
            Assert.Contains(TestWorld.Latest.data.saying, sleepLines);
        }

        [Fact]
        public void TheReminderLineFetchesTheReminders()
        {
            _w.EnterStage();
            _w.Say("reminder: tea");
            // The reminder command leads to a POST of the said text to the reminder API.
            Assert.True(_w.Until("[log] * ReminderUpdatedCommand"));
            Assert.Contains("POST : http://127.0.0.1:8765/api/reminder", _w.Screen);
            Assert.Contains("\"text\":\"reminder: tea\"", _w.Screen);
        }

        [Fact]
        public void TheEventLineIsTracked()
        {
            _w.EnterStage();
            _w.Say("event");
            Assert.Contains("[log] [Repro] Track talk_event {\"eventId\":1}", _w.Screen);
        }

        [Fact]
        public void TheSpecialCouponLineRefetchesTheCouponsForTheBadge()
        {
            _w.EnterStage();
            // The badge starts at 2 coupons and shows 3 once the coupons are fetched again.
            Assert.Contains("[text couponBadge] 2", _w.Screen);
            _w.Say("coupon please");
            Assert.True(_w.Until("[text couponBadge] 3"));
        }

        [Fact]
        public void ACommandIsChosenByItsCodeAndALogLineBringsOnlyTheSong()
        {
            // The index is the command code: 0 and 7 give no command, and 1 to 6 give the types
            // listed.
            var expected = new[] { null, typeof(SleepCommand), typeof(ReminderUpdatedCommand), typeof(ReproTalkEventTrackingCommand),
                typeof(SpCouponCommand), typeof(QuizCommand), typeof(TuneCommand), null };
            for (int code = 0; code < expected.Length; code++)
            {
                var log = new TalkLogModel { commandCode = code };
                Assert.Equal(expected[code], TalkCommandFactory.CreateFrom(new TalkModel(log))?.GetType());
                // Through a TalkModel every listed code yields its command, but a bare log line
                // yields only TuneCommand for code 6; ?. turns a null command into a null type.
                Assert.Equal(code == 6 ? typeof(TuneCommand) : null, TalkCommandFactory.CreateFrom(log)?.GetType());
            }
        }
    }
}
