// Stand-in for the Unity engine: audio clips held as float samples, and audio sources whose playback position
// follows the simulated clock (no sound device; Play prints a [sound] line on the console screen).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, WAV = 20 }

    public sealed class AudioClip : Object
    {
        private float[] _data;

        /// <summary>Stand-in only: a blank clip (no samples) for empty serialized references.</summary>
        public AudioClip() : this(string.Empty, 0, 1, 44100) { }

        private AudioClip(string name, int samples, int channels, int frequency)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
            _data = new float[samples * channels];
        }

        public int samples { get; }
        public int channels { get; }
        public int frequency { get; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0 || channels <= 0 || frequency <= 0)
                throw new ArgumentException("AudioClip.Create: invalid length, channel count or frequency");
            return new AudioClip(name, lengthSamples, channels, frequency);
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int n = Math.Min(data.Length, _data.Length - start);
            if (n <= 0) return false;
            Array.Copy(data, 0, _data, start, n);
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int n = Math.Min(data.Length, _data.Length - start);
            if (n <= 0) return false;
            Array.Copy(_data, start, data, 0, n);
            return true;
        }

        /// <summary>The sample of one channel at a frame index, or 0 outside the clip.</summary>
        internal float Sample(long frame, int channel)
        {
            long i = frame * channels + Math.Min(channel, channels - 1);
            return frame >= 0 && i < _data.Length ? _data[i] : 0f;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _startTime;   // simulated time at which position 0 played
        private float _pausedAt;
        private readonly List<(AudioClip clip, float start, float scale)> _shots = new List<(AudioClip, float, float)>();

        public AudioClip clip { get; set; }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        private float _volume = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        private static float Now => Time.unscaledTime;

        public bool isPlaying
        {
            get
            {
                Refresh();
                return (_playing && !_paused) || _shots.Count > 0;
            }
        }

        /// <summary>Playback position of the clip in seconds; 0 when stopped or after a clip that does not loop ends.</summary>
        public float time
        {
            get
            {
                Refresh();
                if (!_playing || clip == null) return 0f;
                float t = _paused ? _pausedAt : Now - _startTime;
                return loop && clip.length > 0f ? t % clip.length : t;
            }
            set
            {
                if (_paused) _pausedAt = value;
                else _startTime = Now - value;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            _playing = true;
            _paused = false;
            _startTime = Now;
            Engine.Show("sound", Describe(clip, volume) + (loop ? ", loop" : "") + (mute ? ", muted" : ""));
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            _shots.Add((clip, Now, volumeScale));
            Engine.Show("sound", Describe(clip, volume * volumeScale) + (mute ? ", muted" : ""));
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _shots.Clear();
        }

        public void Pause()
        {
            if (!_playing || _paused) return;
            _pausedAt = Now - _startTime;
            _paused = true;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _startTime = Now - _pausedAt;
            _paused = false;
        }

        /// <summary>
        /// The last samples.Length output samples of one channel up to the current position (clip and one-shots
        /// mixed, after volume and mute), as the audio mixer would have played them.
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            Refresh();
            if (mute) return;
            if (_playing && clip != null)
                Mix(samples, channel, clip, _paused ? _pausedAt : Now - _startTime, volume, loop);
            foreach (var shot in _shots)
                Mix(samples, channel, shot.clip, Now - shot.start, volume * shot.scale, false);
        }

        private static void Mix(float[] output, int channel, AudioClip c, float seconds, float gain, bool looping)
        {
            long end = (long)(seconds * c.frequency);
            for (int i = 0; i < output.Length; i++)
            {
                long frame = end - output.Length + i;
                if (looping && c.samples > 0) frame = ((frame % c.samples) + c.samples) % c.samples;
                output[i] += c.Sample(frame, channel) * gain;
            }
        }

        /// <summary>Ends a clip that does not loop once its length has played, and drops finished one-shots.</summary>
        private void Refresh()
        {
            if (_playing && !_paused && !loop && (clip == null || Now - _startTime >= clip.length))
                _playing = false;
            _shots.RemoveAll(s => Now - s.start >= s.clip.length);
        }

        private static string Describe(AudioClip c, float gain) =>
            (string.IsNullOrEmpty(c.name) ? "(clip)" : c.name) + " " + c.length.ToString("0.##") + "s volume " + gain.ToString("0.##");
    }
}

namespace UnityEngine.Audio
{
    /// <summary>The namespace is imported by the app (fentedor/Audio/AudioSettings.cs); no mixer is used.</summary>
    public class AudioMixerGroup : Object { }
}
