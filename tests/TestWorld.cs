using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A clean world for one test: fresh PlayerPrefs file, engine reset, the app's singletons cleared, the console screen
    /// captured, and the start's scenes registered. Tests drive it as a person would, through console commands.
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
