using System;
using System.Linq;
using fentedor.DataSource;
using Main;
using Main.DataSource;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>What the engine stand-in core runs of the app: the PlayerPrefs stores, CSV masters, timers and coroutines
    /// on the frame loop, and the start's title scene.</summary>
    public class CoreTests : IDisposable
    {
        readonly TestWorld _world = new TestWorld();

        public void Dispose() { _world.Dispose(); }

        /// <summary>The app quits (PlayerPrefs are written) and starts again as a new process in the same prefs file.</summary>
        internal static void NewProcess()
        {
            // Quit comes first so the prefs are written before the engine state is cleared.
            Application.Quit();
            Engine.Reset();
            TestWorld.ClearSingletons();
        }

        [Fact]
        public void StoresKeepUserAndOptionsForTheNextProcess()
        {
            var user = new UserModel { userToken = "t-1", mainAgentId = "a01", terms = 1, session = true };
            user.analytics.IncrementTalkRequests();
            new UserStore().Save(user);
            var options = new OptionsModel();
            options.audioOptions.bgmVolume = 30;
            new OptionsStore().Save(options);

            NewProcess();
            user = new UserStore().LoadOrCreate();
            // terms 1 reads back as agreeTerms true, and the one counted talk request survives.
            Assert.Equal(("t-1", "a01", true, 1), (user.userToken, user.mainAgentId, user.agreeTerms, user.analytics.numTalkRequests));
            // session is not kept across processes, and voiceVolume, never set, comes back at its
            // default of 100.
            Assert.False(user.session);
            Assert.NotNull(user.actionTrack);
            Assert.Equal(30, App.instance.option.audioOptions.bgmVolume);
            Assert.Equal(100, App.instance.option.audioOptions.voiceVolume);
        }

        [Fact]
        public void CsvLoaderReadsAShippedMasterAndDropsNullRows()
        {
            // The a01 row maps to null and is dropped, leaving only the other agent's name.
            var names = new CSVLoader().Execute("Data/Master/AgentMaster", p => p[0] == "a01" ? null : p[1]);
            Assert.Equal(new[] { "タクト" }, names);
        }

        [Fact]
        public void TitleStartsWithVersionFirstTimeFlagAndBgmAtTheSavedVolume()
        {
            App.instance.option.audioOptions.bgmVolume = 40;
            new OptionsStore().Save(App.instance.option);
            NewProcess();

            // The saved volume 40 must show as 0.4 in the BGM line; no sound plays until the
            // splash screen ends, which is awaited for up to 2 s.
            _world.Load("TitleScene");
            Assert.Equal(1, new FirstTimeStore().Load());
            Assert.True(_world.Until("ver " + Application.version + "-α"));
            Assert.DoesNotContain("[sound]", _world.Screen);
            Assert.True(_world.Until("[sound]", 2f));
            Assert.True(UnityEngine.Rendering.SplashScreen.isFinished);
            Assert.Matches(@"\[sound\] .* volume 0\.4, loop", _world.Screen);
        }
    }

    /// <summary>OnApplicationPause, sent by name when the app goes to the background and comes back.</summary>
    public class PauseTests
    {
        [Fact]
        public void TheBackgroundStopsTheSongPreviewAndComingBackSendsTheTuneTalk()
        {
            // using var disposes the world when the test method ends.
            using var w = new TestWorld();
            w.EnterStage();
            w.Send("song");
            Assert.True(w.Until("[sound] http://127.0.0.1:8765/aac2mp3"));
            var tune = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.clip.name.Contains("aac2mp3"));
            // Going to the background stops the tune without sending the tune talk; coming back
            // sends it within one second.
            w.Do("pause on");
            Assert.False(tune.isPlaying);
            Assert.DoesNotContain("\"trackCode\":2", w.Screen);
            w.Do("pause off");
            Assert.True(w.Until("\"saying\":\"\",\"reminderIds\":[],\"trackCode\":2", 1f));
        }
    }
}
