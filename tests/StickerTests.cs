/*
 * Checks the sticker box against the bundle that EnterStage downloads when asked. With the bundle,
 * the box lists eight items, sends the chosen sticker and shows it in the log; without it the
 * button opens nothing.
 */
using System;
using Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The sticker box, filled from the downloaded bundle.</summary>
    public class StickerTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() { _w.Dispose(); }

        [Fact]
        public void TheBoxSendsTheChosenStickerAndTheLogShowsItThenCloses()
        {
            _w.EnterStage(stickers: true);
            _w.Do("click stickerButton");
            Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<UITalkStickerItem>().Length);
            _w.Do("click stickerItem 3");
            Assert.Null(TestWorld.Find<UITalkStickerBox>());
            Assert.True(_w.Until("[text userMessage] " + new string(' ', 12)));
            // Choosing item 3 closes the box and sends "@3@" as the saying.
            Assert.Contains("\"saying\":\"@3@\"", _w.Screen);
            // The log item's private _contentImage is read by name, and one of them shows the
            // sprite stamp_2.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<UITalkLogListItem>(), i => Start.Scenes.Get<Image>(i, "_contentImage").sprite?.name == "stamp_2");

            // The button can be used again only after the sticker's talk has ended.
            Assert.True(_w.Until(() => TestWorld.Usable("stickerButton")));
            _w.Do("click stickerButton");
            Assert.NotNull(TestWorld.Find<UITalkStickerBox>());
            _w.Do("click closeButton");
            _w.Do("wait 0.1");
            Assert.Null(TestWorld.Find<UITalkStickerBox>());
        }

        [Fact]
        public void WithoutTheBundleTheButtonDoesNothing()
        {
            _w.EnterStage();
            _w.Do("click stickerButton");
            Assert.Null(TestWorld.Find<UITalkStickerBox>());
        }
    }
}
