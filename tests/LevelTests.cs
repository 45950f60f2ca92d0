using Main;
using Main.DataSource;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The level and hearts that come with the agent's lines.</summary>
    public class LevelTests
    {
        static bool Beating => !Start.Scenes.Get<Image>(Stage.Find<UILevelHeart>(), "_animHeart").GetComponent<Animator>()
            .GetCurrentAnimatorStateInfo(0).IsName("Base Layer.HeartIdle");

        static int Hearts => Object.FindObjectsOfType<UIFloatHeart>().Length;

        [Fact]
        public void ALineWithALevelFloatsItsHeartAndBeats()
        {
            using var w = new Stage(interval: 5);
            w.Say("hello");
            Assert.True(w.Until(() => Hearts == 1));
            Assert.True(w.Until(() => Beating));
            Assert.True(w.Until(() => !Beating && Hearts == 0));
            Assert.True(w.Until("[log] NOW LEVEL : 1 / NEW LEVEL : 1"));
            Assert.Null(Stage.Find<UILevelUpWindow>());
            Assert.Equal(1, new LevelHeartsStore().Load());
            Assert.True(w.Until("* Interval Talk"));   // an idle line carries the level and hearts too
            Assert.True(w.Until(() => Stage.Usable("sendButton")));
            Assert.Equal((1, 1), (LevelHeartModel.instance.lv, LevelHeartModel.instance.hearts));
        }

        [Fact]
        public void AHigherLevelOpensTheWindowAfterTheBeatAndItsCouponFlagRefetchesTheCoupons()
        {
            using var w = new Stage();
            for (int i = 1; i < 5; i++)
            {
                w.Say("hello " + i);
            }
            w.Do("wait 3");
            Assert.Null(Stage.Find<UILevelUpWindow>());
            w.Send("song 5");   // the fifth heart: level 2 with a coupon, on the last of two lines
            bool beat = false;
            Assert.True(w.Until(() => (beat |= Beating) && Stage.Find<UILevelUpWindow>() != null));
            Assert.False(Beating);
            Assert.Contains("[text levelMessage] レベルが 2 になりました！", w.Screen);
            Assert.Contains("[text bonusMessage] 記念にクーポンをプレゼント！", w.Screen);
            Assert.Contains("[text txtLevelNumber] 2", w.Screen);
            Assert.Equal(2, new LevelValueStore().Load());
            Assert.True(w.Until("[text couponBadge] 3"));
            Assert.True(w.Until(() => Hearts > 1));
            w.Do("click closeLevelUp");
            w.Do("wait 0.1");
            Assert.Null(Stage.Find<UILevelUpWindow>());
        }

        [Fact]
        public void TheTalkLogScreensSmallBoxOpensTheWindowAtOnceAndTheDebugHeartShowsTheHearts()
        {
            using var w = new Stage(level: 0);
            w.Do("click talkLogButton");
            Assert.True(w.Until("[fsm StageScene] TalkLog"));
            w.Say("hello");
            Assert.NotNull(Stage.Find<UILevelUpWindow>());
            Assert.Contains("[text levelMessage] レベルが 1 になりました！", w.Screen);
            Assert.Equal(1, new LevelValueStore().Load());
            Assert.Contains("[text txtHeartValue] 1", w.Screen);
        }

        [Fact]
        public void TheLevelGoesUpOnlyPastTheSavedLevelAndTheHeartsAreAlwaysSaved()
        {
            using var w = new TestWorld();
            var parent = new GameObject("canvas").transform;
            var small = Object.Instantiate(Start.Scenes.LevelHeartSmallPrefab(), parent).GetComponent<UILevelHeartSmall>();
            new LevelValueStore().Save(3);
            small.init(parent);
            int windows = 0;
            foreach (var (lv, up) in new[] { (3, false), (2, false), (4, true), (4, false) })
            {
                LevelHeartModel.instance.lv = lv;
                LevelHeartModel.instance.hearts = lv * 5;
                small.levelUpData();
                Assert.Equal(windows += up ? 1 : 0, Object.FindObjectsOfType<UILevelUpWindow>().Length);
                Assert.Equal(lv * 5, new LevelHeartsStore().Load());
            }
            Assert.Equal(4, new LevelValueStore().Load());
        }
    }
}
