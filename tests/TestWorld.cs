using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A clean world for one test: fresh PlayerPrefs file, engine reset, the app's singletons cleared, the console screen
    /// captured, and the start's scenes registered. Tests drive it as a person would, through console commands, and
    /// enter the title or the stage through it.
    /// </summary>
    public class TestWorld : IDisposable
    {
        readonly StringWriter _screen = new StringWriter();
        readonly string _dir = Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"));

        public TestWorld()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(_dir, "playerprefs.json"));
            Engine.Reset();
            ClearSingletons();
            // A quit in an earlier test (a process that ended) must not stop UniRx's main-thread work in this one.
            typeof(UniRx.MainThreadDispatcher).GetField("isQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Engine.Out = TextWriter.Synchronized(_screen);
            Start.Scenes.RegisterAll();
        }

        /// <summary>Everything the console screen printed so far.</summary>
        public string Screen => _screen.ToString();

        public void Load(string scene)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            Engine.Frame();
        }

        /// <summary>Runs one console command, as typed at the start's console.</summary>
        public void Do(string line) { Start.ConsoleCommands.Execute(line); Engine.Frame(); }

        /// <summary>Runs frames until the screen shows the text (simulated seconds at most).</summary>
        public bool Until(string text, float seconds = 30f) => Engine.RunUntil(() => Screen.Contains(text), seconds);

        public bool Until(Func<bool> cond, float seconds = 30f) => Engine.RunUntil(cond, seconds);

        /// <summary>Runs frames until the text is on the screen, or the condition holds; fails showing the screen's end.</summary>
        public void Wait(string text, float seconds = 30f) { Wait(() => Screen.Contains(text), seconds); }

        public void Wait(Func<bool> cond, float seconds = 30f)
        {
            Assert.True(Until(cond, seconds), "waited in vain; screen ends:\n" + Screen.Substring(Math.Max(0, Screen.Length - 3000)));
        }

        /// <summary>How many times the text is on the screen so far.</summary>
        public int Count(string text) { return Regex.Matches(Screen, Regex.Escape(text)).Count; }

        /// <summary>Clicks the object (or its copy) once it is shown and a moment has passed, as a person does.</summary>
        public void Click(string name)
        {
            Wait(() => GameObject.Find(name) != null || GameObject.Find(name + "(Clone)") != null);
            Do("wait 0.2");
            Do("click " + name);
        }

        public static bool Usable(string name)
        {
            var button = GameObject.Find(name)?.GetComponent<Button>();
            return button != null && button.interactable;
        }

        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        /// <summary>The line the agent on the stage said last.</summary>
        public static TalkModel Latest => Find<Actor>().data.latestTalk;

        /// <summary>A new install's title up to its idle box: the terms agreed, the opening skipped, the sticker download
        /// declined.</summary>
        public void TitleIdle()
        {
            Load("TitleScene");
            Click("agreeButton");
            Click("skipButton");
            Wait("[dialog] コンテンツダウンロード");
            Do("cancel");
            Wait("[fsm Root] Idle");
        }

        /// <summary>A user who agreed to the terms and chose a01 (talk tips seen unless asked, the level saved, the sticker
        /// bundle downloaded if asked) enters the stage, which logs in; waits until the downloaded background is up and
        /// the input is usable. The first talk and the idle talk come after the given seconds.</summary>
        public void EnterStage(bool tipsSeen = true, float firstTalk = 600f, int interval = 600, int level = 1, bool stickers = false)
        {
            new AgreeTermsUseCase().Execute(App.instance.user).Subscribe();
            new ApplyAgentUseCase().Execute(AgentMasterRepository.instance.FindById("a01")).Subscribe();
            var options = App.instance.option;
            options.agentOptions.firstTalkDelaySeconds = firstTalk;
            options.agentOptions.talkIntervalSeconds = interval;
            new OptionsStore().Save(options);
            if (tipsSeen)
            {
                new ApplyTutorialtalkTips().Execute();
            }
            new LevelValueStore().Save(level);
            if (stickers)
            {
                // The sticker bundle as the title's download gets it.
                var request = UnityWebRequestAssetBundle.GetAssetBundle("http://127.0.0.1:8765/assets/stickers.bundle", Hash128.Parse("1"), 0);
                var send = request.SendWebRequest();
                Wait(() => send.isDone);
                AssetBundleModel.instance.assetBundle = DownloadHandlerAssetBundle.GetContent(request);
            }
            Load("StageScene");
            Wait("[fsm StageScene] " + (tipsSeen ? "Talk" : "Tutorial"));
            Wait(() => Find<UITalkBgCover>() == null && Usable("sendButton"));
        }

        /// <summary>Types the line and sends it in one go (no idle talk can come between) once the input is usable.</summary>
        public void Send(string line)
        {
            Wait(() => Usable("sendButton"));
            Start.ConsoleCommands.Execute("type inputField " + line);
            Start.ConsoleCommands.Execute("click sendButton");
        }

        /// <summary>Sends the line and waits for the replies.</summary>
        public void Say(string line)
        {
            Send(line);
            Wait(() => Usable("sendButton"));
        }

        /// <summary>Switches the server stand-in (POST /admin/mode): normal, maintenance or update, and optionally the
        /// stage background it offers (image, day or night).</summary>
        public static void Admin(string mode, string background = null)
        {
            var json = "{\"mode\":\"" + mode + "\"" + (background == null ? "" : ",\"background\":\"" + background + "\"") + "}";
            using var client = new System.Net.Http.HttpClient();
            var body = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
            client.PostAsync("http://127.0.0.1:8765/admin/mode", body).Result.EnsureSuccessStatusCode();
        }

        /// <summary>The app's process-wide singletons start anew, as at a new process.</summary>
        public static void ClearSingletons()
        {
            foreach (var t in typeof(Main.App).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsLiteral && !f.IsInitOnly && f.FieldType == t)
                    {
                        f.SetValue(null, null);
                    }
                }
            }
        }

        public void Dispose()
        {
            Engine.Reset();
            Engine.Out = Console.Out;
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }
    }
}
