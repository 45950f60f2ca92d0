using Main;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The stage's boxes for talk commands, stickers, level and hearts (what their prefabs held); TalkView and
    /// TalkLogView get one each from the stage builder.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The song box above the log: track and artist texts, "playStopButton", "iTunesLinkButton" and
        /// "nowLoadingText".</summary>
        static GameObject TuneBoxPrefab()
        {
            return Box<UITalkTuneBox>("Stage/TuneBox", 0f, 0.35f, 1f, 0.45f).gameObject;
        }

        /// <summary>The quiz cover over the log: an image that takes the taps there while a quiz runs.</summary>
        static GameObject QuizCoverPrefab()
        {
            return Box<UITalkQuizCover>("Stage/QuizCover", 0f, 0.1f, 1f, 0.35f, cover => cover.gameObject.AddComponent<Image>()).gameObject;
        }

        /// <summary>The sticker box over the input: its items ("stickerItem", one a sprite) and "closeButton".</summary>
        static GameObject StickerBoxPrefab()
        {
            return Box<UITalkStickerBox>("Stage/StickerBox", 0f, 0.1f, 1f, 0.4f, box =>
                Set(box, "_stickerItemPrefab", new GameObject("stickerItem", typeof(RectTransform), typeof(UITalkStickerItem)))).gameObject;
        }

        /// <summary>The level heart: the level number ("txtLevelNumber"), the beating heart and the floating hearts.</summary>
        static GameObject LevelHeartPrefab()
        {
            return Box<UILevelHeart>("Stage/LevelHeart", 0f, 0.8f, 0.2f, 0.9f, LevelHeartParts).gameObject;
        }

        /// <summary>The small level box of the talk log screen.</summary>
        public static GameObject LevelHeartSmallPrefab()
        {
            return Box<UILevelHeartSmall>("Stage/LevelHeartSmall", 0f, 0.8f, 0.2f, 0.9f,
                small => Set(small, "_levelUpWindowPrefab", LevelUpWindow())).gameObject;
        }

        // The heart beats (HeartIdle -> HeartBeat on StartAnim, back when it ends); each floating heart ends its
        // animation with the event animationFinished.
        static void LevelHeartParts(UILevelHeart heart)
        {
            Get<Image>(heart, "_animHeart").gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .AddState("HeartIdle", 1f).AddState("HeartBeat", 1f, "HeartIdle").AddTransition(null, "StartAnim", "HeartBeat");
            var flow = new GameObject("floatHeart", typeof(RectTransform), typeof(Image), typeof(UIFloatHeart), typeof(Animator));
            flow.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().AddState("Float", 1.5f, null, "animationFinished");
            Set(heart, "_flowHeartPrefab", flow);
            Set(heart, "_levelUpWindowPrefab", LevelUpWindow());
        }

        // The level-up window ("levelMessage", "bonusMessage"); its close button ("closeLevelUp") carries the UIWindow
        // that destroys the window.
        static GameObject LevelUpWindow()
        {
            var window = new GameObject("levelUpWindow", typeof(RectTransform), typeof(UILevelUpWindow));
            Dock(window, 0.1f, 0.4f, 0.9f, 0.7f);
            Child(window, "closeLevelUp", typeof(Image), typeof(Button), typeof(UIWindow));
            return window;
        }
    }
}
