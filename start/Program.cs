using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>
    /// The start: boots the engine stand-in, registers the scenes and prefabs, loads TitleScene (or the scene named on
    /// the command line) and runs frames at Application.targetFrameRate. Console input is read between frames.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(args.Length > 0 ? args[0] : "TitleScene");

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var clock = Stopwatch.StartNew();
            double next = 0;
            while (true)
            {
                // One command a frame, so that what it started (a new canvas's Start, a press) runs before the next.
                if (lines.TryTake(out var line) && !ConsoleCommands.Execute(line))
                {
                    return 0;
                }
                if (lines.IsCompleted || Engine.QuitRequested)
                {
                    Application.Quit();
                    return 0;
                }
                Engine.Frame();
                next += Time.deltaTime;
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
        }
    }
}
