using Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The sticker box, filled from the downloaded bundle.</summary>
    public class StickerTests
    {
        [Fact]
        public void TheBoxSendsTheChosenStickerAndTheLogShowsItThenCloses()
        {
            using var w = new Stage(stickers: true);
            w.Do("click stickerButton");
            Assert.Equal(8, Object.FindObjectsOfType<UITalkStickerItem>().Length);
            w.Do("click stickerItem 3");
            Assert.Null(Stage.Find<UITalkStickerBox>());
            Assert.True(w.Until("[text userMessage] " + new string(' ', 12)));
            Assert.Contains("\"saying\":\"@3@\"", w.Screen);
            Assert.Contains(Object.FindObjectsOfType<UITalkLogListItem>(), i => Start.Scenes.Get<Image>(i, "_contentImage").sprite?.name == "stamp_2");

            Assert.True(w.Until(() => Stage.Usable("stickerButton")));
            w.Do("click stickerButton");
            Assert.NotNull(Stage.Find<UITalkStickerBox>());
            w.Do("click closeButton");
            w.Do("wait 0.1");
            Assert.Null(Stage.Find<UITalkStickerBox>());
        }

        [Fact]
        public void WithoutTheBundleTheButtonDoesNothing()
        {
            using var w = new Stage();
            w.Do("click stickerButton");
            Assert.Null(Stage.Find<UITalkStickerBox>());
        }

        [Fact]
        public void EachStickerSentComesBackAsItselfInTheLog()
        {
            using var w = new TestWorld();
            var bundle = AssetBundleModel.instance.assetBundle = Stage.Stickers();
            Engine.RegisterPrefab("Test/StickerRoundTrip", () => new GameObject("item", typeof(UITalkStickerItem), typeof(UITalkLogListItem)));
            var item = Object.Instantiate(Resources.Load<GameObject>("Test/StickerRoundTrip"));
            string sent = null;
            item.GetComponent<UITalkStickerItem>().InvokeStickerItemSend += text => sent = text;
            foreach (var sprite in bundle.LoadAssetWithSubAssets<Sprite>(bundle.name))
            {
                item.GetComponent<UITalkStickerItem>().UpdateData(sprite);
                item.GetComponent<UITalkStickerItem>().OnPointerClick(null);
                item.GetComponent<UITalkLogListItem>().UpdateData(new TalkLogModel { saying = sent });
                Assert.Same(sprite, Start.Scenes.Get<Image>(item.GetComponent<UITalkLogListItem>(), "_contentImage").sprite);
            }
        }
    }
}
