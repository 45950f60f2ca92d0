using System;
using System.Reflection;
using Main;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class CommandScratch
    {
        readonly ITestOutputHelper _o;
        public CommandScratch(ITestOutputHelper o) { _o = o; }

        [Fact]
        public void Scratch()
        {
            using var w = new Stage();
            w.Say("song");
            var p = fentedor.Audio.AudioPlayer.Instance;
            var f = typeof(fentedor.Audio.AudioPlayer).GetField("_tuneAudioSource", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 90; i++)
            {
                var s = (AudioSource)f.GetValue(p);
                _o.WriteLine($"{Time.time:0.000} {Time.unscaledTime:0.000} playing={s.isPlaying} time={s.time:0.000} rem={p.TuneRemainingTime():0.000} vol={s.volume:0.000}");
                Engine.Frame();
            }
        }
    }
}
