/*
 * xUnit tests that drive a TestWorld harness: each test opens the terms page from the stage
 * preferences, then checks either the script-to-app token reply or the safe-area layout. xUnit
 * builds a new instance per test, so each test gets its own world, which Dispose tears down.
 */
using System;
using System.Reflection;
using Main;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WebTests : IDisposable
    {
        readonly TestWorld _w = new TestWorld();

        public void Dispose() => _w.Dispose();

        // The terms page from the stage's preferences, in a web box.
        void OpenTerms()
        {
            _w.EnterStage();
            _w.Click("preferenceButton");
            _w.Do("click preferenceItem 3");
            _w.Wait("[web] http://127.0.0.1:8765/terms");
        }

        [Fact]
        public void ThePagesScriptAsksForTheUserTokenAndGetsIt()
        {
            OpenTerms();
            _w.Do("send webBox(Clone) CallFromJS method/userToken");
            // The expected reply is built from the live user token, so the test holds for whatever
            // token the session has.
            Assert.Contains("[web] js window.onmethod('{\"method\":\"method\",\"userToken\":\"" + App.instance.user.userToken + "\"}')", _w.Screen);
        }

        [Fact]
        public void TheCanvasAndTheWebBoxKeepToTheScreensSafeArea()
        {
            OpenTerms();
            var safe = Screen.safeArea;
            var panel = UnityEngine.Object.FindObjectOfType<PreferenceView>().GetComponentInChildren<UICanvas>().container;
            // Anchors are fractions of screen height: a safe area starting at 34 on a 2436-high
            // screen gives about 0.014.
            Assert.Equal(new Vector2(0f, safe.yMin / Screen.height), panel.anchorMin);
            Assert.Equal(new Vector2(1f, safe.yMax / Screen.height), panel.anchorMax);
            // The page sits below the header (120 units) under the top strip, and above the bottom strip.
            var web = UnityEngine.Object.FindObjectOfType<WebViewObject>();
            var margins = (int[])typeof(WebViewObject).GetField("_margins", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(web);
            // With height 2436, yMax 2392 and yMin 34, the expected margins are 0, 164, 0, 34.
            Assert.Equal(new[] { 0, (int)(Screen.height - safe.yMax) + 120, 0, (int)safe.yMin }, margins);
        }
    }
}
