/*
 * Checks how the level and heart data attached to agent lines drive the stage's heart widgets: a
 * floating heart per line, a beat on the heart icon, the level-up window, and the saved level and
 * heart stores. Beating reads the heart image's Animator through Start.Scenes.Get and counts any
 * state other than HeartIdle as a beat. Hearts counts the live floating-heart objects. The last
 * test calls the small heart widget directly to pin down when the window opens and what is saved.
 */
using System;
using Main;
using Main.DataSource;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The level and hearts that come with the agent's lines.</summary>
    public class LevelTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() { _w.Dispose(); }

        static bool Beating => !Start.Scenes.Get<Image>(TestWorld.Find<UILevelHeart>(), "_animHeart").GetComponent<Animator>()
            .GetCurrentAnimatorStateInfo(0).IsName("Base Layer.HeartIdle");

        static int Hearts => UnityEngine.Object.FindObjectsOfType<UIFloatHeart>().Length;

        [Fact]
        public void ALineWithALevelFloatsItsHeartAndBeats()
        {
            // A five-second interval lets an idle line follow the sent one, so the idle line can
            // be checked as well.
            _w.EnterStage(interval: 5);
            _w.Say("hello");
            Assert.True(_w.Until(() => Hearts == 1));
            Assert.True(_w.Until(() => Beating));
            // Both the float and the beat must end, leaving the heart idle with no floating heart,
            // before the level log line is awaited.
            Assert.True(_w.Until(() => !Beating && Hearts == 0));
            Assert.True(_w.Until("[log] NOW LEVEL : 1 / NEW LEVEL : 1"));
            // Level 1 is no higher than the level already reached, so no level-up window opens.
            Assert.Null(TestWorld.Find<UILevelUpWindow>());
            Assert.Equal(1, new LevelHeartsStore().Load());
            Assert.True(_w.Until("* Interval Talk"));   // an idle line carries the level and hearts too
            Assert.True(_w.Until(() => TestWorld.Usable("sendButton")));
            Assert.Equal((1, 1), (LevelHeartModel.instance.lv, LevelHeartModel.instance.hearts));
        }

        [Fact]
        public void AHigherLevelOpensTheWindowAfterTheBeatAndItsCouponFlagRefetchesTheCoupons()
        {
            _w.EnterStage();
            // Four lines give four hearts, one each, which stays below level 2; the three-second
            // wait shows no window opened for them.
            for (int i = 1; i < 5; i++)
            {
                _w.Say("hello " + i);
            }
            _w.Do("wait 3");
            Assert.Null(TestWorld.Find<UILevelUpWindow>());
            _w.Send("song 5");   // the fifth heart: level 2 with a coupon, on the last of two lines
            bool beat = false;
            // beat |= Beating latches true once a beat has been seen, so the window only counts if
            // it appears after a beat; the next assertion shows the beat has ended by then.
            Assert.True(_w.Until(() => (beat |= Beating) && TestWorld.Find<UILevelUpWindow>() != null));
            Assert.False(Beating);
            Assert.Contains("[text levelMessage] レベルが 2 になりました！", _w.Screen);
            Assert.Contains("[text bonusMessage] 記念にクーポンをプレゼント！", _w.Screen);
            Assert.Contains("[text txtLevelNumber] 2", _w.Screen);
            Assert.Equal(2, new LevelValueStore().Load());
            // The coupon flag on the level-up refetches the coupons, so the badge updates to a
            // count of 3.
            Assert.True(_w.Until("[text couponBadge] 3"));
            Assert.True(_w.Until(() => Hearts > 1));
            _w.Do("click closeLevelUp");
            _w.Do("wait 0.1");
            Assert.Null(TestWorld.Find<UILevelUpWindow>());
        }

        [Fact]
        public void TheTalkLogScreensSmallBoxOpensTheWindowAtOnceAndTheDebugHeartShowsTheHearts()
        {
            // Starting at level 0, the very first line already crosses into level 1.
            _w.EnterStage(level: 0);
            _w.Do("click talkLogButton");
            Assert.True(_w.Until("[fsm StageScene] TalkLog"));
            _w.Say("hello");
            // With the talk log open, the small heart box opens the window at once without a beat,
            // so the test checks it without waiting.
            Assert.NotNull(TestWorld.Find<UILevelUpWindow>());
            Assert.Contains("[text levelMessage] レベルが 1 になりました！", _w.Screen);
            Assert.Equal(1, new LevelValueStore().Load());
            Assert.Contains("[text txtHeartValue] 1", _w.Screen);
        }

        [Fact]
        public void TheLevelGoesUpOnlyPastTheSavedLevelAndTheHeartsAreAlwaysSaved()
        {
            var parent = new GameObject("canvas").transform;
            var small = UnityEngine.Object.Instantiate(Start.Scenes.LevelHeartSmallPrefab(), parent).GetComponent<UILevelHeartSmall>();
            new LevelValueStore().Save(3);
            small.init(parent);
            int windows = 0;
            // Against saved level 3: levels 3 and 2 are not above it; 4 is and opens one window; a
            // second 4 opens none because 4 was saved by then.
            foreach (var (lv, up) in new[] { (3, false), (2, false), (4, true), (4, false) })
            {
                LevelHeartModel.instance.lv = lv;
                // hearts = lv * 5 gives each case a distinct heart count, which must be saved on
                // every pass even when no window opens.
                LevelHeartModel.instance.hearts = lv * 5;
                small.levelUpData();
                // windows keeps the running total expected, 0, 0, 1, 1, because windows are never
                // closed in this loop.
                Assert.Equal(windows += up ? 1 : 0, UnityEngine.Object.FindObjectsOfType<UILevelUpWindow>().Length);
                Assert.Equal(lv * 5, new LevelHeartsStore().Load());
            }
            Assert.Equal(4, new LevelValueStore().Load());
        }
    }
}
