/*
 * Drives the stage's preference screen through a TestWorld and checks what it prints, the scene's
 * objects and the options it keeps. OpenPreferences enters the stage, clicks the preference button
 * and waits for the header, so the view is built before any item is clicked. The sound test then
 * resets the engine and reads the options back from PlayerPrefs, so it needs PlayerPrefs.Save to
 * run before Engine.Reset.
 */
using System;
using Main;
using Main.DataSource;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PreferenceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test and calls Dispose after it, so each test gets its own
        /// world and temporary PlayerPrefs file.
        /// </summary>
        readonly TestWorld _w = new TestWorld();

        public void Dispose() => _w.Dispose();

        void OpenPreferences()
        {
            _w.EnterStage();
            _w.Click("preferenceButton");
            _w.Wait("[text headerTitle] 設定");
        }

        [Fact]
        public void TheSoundBoxAppliesTheBgmAtOnceAndSavesBothVolumes()
        {
            OpenPreferences();
            var bgm = GameObject.Find("StageScene").GetComponent<AudioSource>();
            Assert.Equal(0.8f, bgm.volume, 3); // the stage's BGM at the saved 80
            _w.Click("preferenceItem");
            _w.Wait("[text bgmValue] 80");
            Assert.Contains("[text voiceValue] 100", _w.Screen);
            // The value shows 100 after a slide to 150, so the slider stops at its top of 100.
            _w.Do("slide bgmSlider 150");
            Assert.Contains("[text bgmValue] 100", _w.Screen);
            _w.Do("slide bgmSlider 30");
            // The BGM source takes the 0 to 100 value divided by 100: 30 gives 0.3, at once and
            // before the box closes.
            Assert.Equal(0.3f, bgm.volume, 3);
            _w.Do("slide voiceSlider 55");
            _w.Do("click soundBack");
            Assert.Null(GameObject.Find("soundBack"));
            var audio = App.instance.option.audioOptions;
            Assert.Equal((30, 55), (audio.bgmVolume, audio.voiceVolume));
            PlayerPrefs.Save(); // as the app does when it quits
            Engine.Reset();
            // A new OptionsStore reads the saved file, and the float views divide by 100: 30 gives
            // 0.3 and 55 gives 0.55.
            audio = new OptionsStore().LoadOrCreate().audioOptions;
            Assert.Equal((0.3f, 0.55f), (audio.bgmVolumeFloat, audio.voiceVolumeFloat));
        }

        [Fact]
        public void WebItemsOpenTheirPagesInAWebBoxThatBackCloses()
        {
            OpenPreferences();
            _w.Do("click preferenceItem 2");
            _w.Wait("[web]   2025-06-01 10:00:00 スタンプを8種類追加しました");
            _w.Click("webBack");
            _w.Do("wait 0.1");
            Assert.Null(GameObject.Find("webBack"));
            _w.Do("click preferenceItem 4");
            _w.Wait("[web] http://127.0.0.1:8765/policy");
            _w.Do("click webBack");
            // Only text printed after the back click is searched, so the Talk entry printed when
            // the stage was entered cannot meet the check.
            var mark = _w.Screen.Length;
            _w.Do("click preferenceBack");
            Assert.Contains("[fsm StageScene] Talk", _w.Screen.Substring(mark));
            _w.Do("wait 0.1");
            Assert.Null(UnityEngine.Object.FindObjectOfType<PreferenceView>());
        }
    }
}
