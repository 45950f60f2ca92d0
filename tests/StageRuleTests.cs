/*
 * Tests the talk queue on its own, then uses a TestWorld stage to check the order of events around
 * one line, how reminder notifications are held during a reply, and when the interval timer
 * restarts. Reminder ids are read back from the request JSON printed on the screen. Notifications
 * are fed in as console send commands that carry a reminder id.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Main;
using UniRx;
using Xunit;

namespace Tests
{
    /// <summary>The rules the stage's talk rests on: the talk queue, the end-of-talk order, the interval timer.</summary>
    public class StageRuleTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() { _w.Dispose(); }

        [Fact]
        public void TheQueueKeepsOnlyAgentLinesAndGivesOnePerNext()
        {
            var queue = new AgentTalkQueue();
            var got = new List<string>();
            queue.Observe().Subscribe(t => got.Add(t.data.saying));
            // The line with no agentId is dropped on Add, so only "one" and "two" are queued.
            queue.Add(new[] { new TalkLogModel { saying = "mine" }, new TalkLogModel { agentId = "a01", saying = "one" },
                new TalkLogModel { agentId = "a01", saying = "two" } });
            // Each Next emits one queued line: the first gives "one", the second "two", and the
            // third finds the queue empty and returns false.
            Assert.True(queue.Next());
            Assert.Equal(new[] { "one" }, got);
            Assert.True(queue.Next());
            Assert.False(queue.Next());
            Assert.Equal(new[] { "one", "two" }, got);
        }

        // Reminder ids the server gave for two reminders made by talking.
        string[] Reminders(params string[] texts)
        {
            var ids = new List<string>();
            foreach (var text in texts)
            {
                _w.Say("reminder " + text);
                // The text goes into the pattern unescaped, so callers pass plain words; the same
                // pattern then captures the numeric id.
                _w.Wait(() => Regex.IsMatch(_w.Screen, "\"id\":[0-9]+,\"title\":\"リマインダー\",\"text\":\"reminder " + text + "\""));
                ids.Add(Regex.Match(_w.Screen, "\"id\":([0-9]+),\"title\":\"リマインダー\",\"text\":\"reminder " + text + "\"").Groups[1].Value);
                // Each reminder's talk must end before the next one is said.
                _w.Wait(() => TestWorld.Usable("sendButton"));
            }
            return ids.ToArray();
        }

        void Notify(string id) { _w.Do("send [Native] OnReceiveLocalNotification {\"ReminderModel\":" + id + "}"); }

        [Fact]
        public void ALineEndsWithItsLogThenItsCommand()
        {
            _w.EnterStage();
            _w.Say("reminder 歯医者");
            _w.Wait("* ReminderUpdatedCommand");
            var s = _w.Screen;
            // A result above zero also shows the reply was found; it must come before the reminder
            // POST, so the log is written before the command runs.
            int logged = s.IndexOf("[text agentMessage] 1分後にお知らせするね。");
            Assert.True(logged > 0 && logged < s.IndexOf("POST : http://127.0.0.1:8765/api/reminder"));
        }

        [Fact]
        public void AReminderArrivingDuringAReplyWaitsUntilItsLastLine()
        {
            _w.EnterStage();
            var ids = Reminders("A", "B");
            _w.Send("hello");
            Notify(ids[0]);   // queued while the talk is requested
            Notify(ids[1]);
            // Both notifications that came during the request go out together in one talk request,
            // with their ids in arrival order.
            _w.Wait("\"reminderIds\":[" + ids[0] + "," + ids[1] + "]");
            _w.Wait("GetVoiceUseCase : リマインダーの時間だよ。reminder A");
            Notify(ids[0]);   // during the first of the two lines
            // Three reminder lines in all: A and B from the held pair, and one more from the
            // notification that came during A.
            _w.Wait(() => Regex.Matches(_w.Screen, "\\[text agentMessage\\] リマインダーの時間だよ。").Count == 3);
            var s = _w.Screen;
            int a = s.IndexOf("[text agentMessage] リマインダーの時間だよ。reminder A"), b = s.IndexOf("[text agentMessage] リマインダーの時間だよ。reminder B");
            Assert.True(s.IndexOf("GetVoiceUseCase : リマインダーの時間だよ。reminder B") < a);   // the next line first
            // The next request's "thinking" placeholder is printed after A's line and before B's.
            Assert.True(a < s.IndexOf("[text placeholder] 考え中...", a) && s.IndexOf("[text placeholder] 考え中...", a) < b);
            // The request holding only the third notification's id goes out after B's line, the
            // reply's last.
            Assert.True(b < s.IndexOf("\"reminderIds\":[" + ids[0] + "]"));
        }

        [Fact]
        public void TheIntervalTimerStartsAgainAtTheEndOfEachTalk()
        {
            _w.EnterStage(interval: 10);
            _w.Say("hello");
            _w.Wait("[text agentMessage] 「hello」だね。");
            // Nine simulated seconds after the reply no interval talk has come, and within three
            // more seconds it logs 10 seconds, so the count started at the end of the talk and not
            // when the stage was entered.
            _w.Do("wait 9");
            Assert.DoesNotContain("* Interval Talk", _w.Screen);
            _w.Wait("* Interval Talk : 10[sec]", 3f);
        }
    }
}
