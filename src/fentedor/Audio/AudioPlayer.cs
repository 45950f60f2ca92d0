/*
 * A single shared player that drives four AudioSources added to one GameObject: one for BGM, one
 * for single sound effects, one for overlapping sound effects, and one for tunes. With must run
 * before the play calls, because those calls use the sources. Clips are loaded from Resources by
 * joining a directory path from the settings with a name. Playing a tune mutes the BGM until
 * StopTune is called. FadeInitTune followed by repeated FadeTune calls raises the tune's volume to
 * the BGM volume.
 */
using UnityEngine;

namespace fentedor.Audio
{
    public class AudioPlayer
    {
        /// <summary>
        /// A null value is ignored. Otherwise both directory paths get a trailing slash so a name
        /// can be appended directly; for example, "se" becomes "se/", and PlaySE("tap") then loads
        /// "se/tap".
        /// </summary>
        public AudioSettings audioSettings { set {
                if (value == null)
                {
                    return;
                }
                var newSetting = value;
                if (!newSetting.bgmDirectoryPath.EndsWith("/"))
                {
                    newSetting.bgmDirectoryPath += "/";
                }
                if (!newSetting.seDirectoryPath.EndsWith("/"))
                {
                    newSetting.seDirectoryPath += "/";
                }
                _audioSettings = newSetting;
            } }
        /// <summary>
        /// These defaults apply until settings are assigned; _UpdateVolume pushes their volumes to
        /// the sources.
        /// </summary>
        protected AudioSettings _audioSettings = new AudioSettings();
        protected AudioSource _bgmAudioSource;
        protected AudioSource _seAudioSource;
        protected AudioSource _seMultipleAudioSource;
        protected AudioSource _tuneAudioSource;
        /// <summary>
        /// The current tune clip's length in seconds, kept for TuneRemainingTime.
        /// </summary>
        protected float _durationTime;
        /// <summary>
        /// The volume that each FadeTune call adds, set by FadeInitTune.
        /// </summary>
        protected float _fadeVolume;

        protected static AudioPlayer _instance;
        protected AudioPlayer ()
        {
        }

        public AudioPlayer With (GameObject audioSourceGameObject)
        {
            return With (audioSourceGameObject, _audioSettings.bgmVolume, _audioSettings.seVolume);
        }

        /// <summary>
        /// Each call adds four new AudioSource components and points the fields at them; any older
        /// components stay on their GameObject.
        /// </summary>
        public AudioPlayer With (GameObject audioSourceGameObject, float bgmVolume, float seVolume)
        {
            _bgmAudioSource = audioSourceGameObject.AddComponent<AudioSource> ();
            _seAudioSource = audioSourceGameObject.AddComponent<AudioSource> ();
            _seMultipleAudioSource = audioSourceGameObject.AddComponent<AudioSource> ();
            _tuneAudioSource = audioSourceGameObject.AddComponent<AudioSource> ();
            UpdateVolume (bgmVolume, seVolume);
            return this;
        }

        public AudioPlayer UpdateVolume (float bgmVolume, float seVolume)
        {
            _audioSettings.bgmVolume = bgmVolume;
            _audioSettings.seVolume = seVolume;
            _UpdateVolume ();
            return this;
        }

        /// <summary>
        /// BGM and tune share bgmVolume, and both sound-effect sources share seVolume. Missing
        /// sources are skipped, so this runs safely before With. Calling it in the middle of a fade
        /// sets the tune straight to the full BGM volume.
        /// </summary>
        protected void _UpdateVolume ()
        {
            if (null != _bgmAudioSource)
            {
                _bgmAudioSource.volume = _audioSettings.bgmVolume;
            }
            if (null != _seAudioSource)
            {
                _seAudioSource.volume = _audioSettings.seVolume;
            }
            if (null != _seMultipleAudioSource) 
            {
                _seMultipleAudioSource.volume = _audioSettings.seVolume;
            }
            if (null != _tuneAudioSource)
            {
                _tuneAudioSource.volume = _audioSettings.bgmVolume;
            }
        }

        /// <summary>
        /// By default the single sound-effect source is stopped first, so a new effect cuts off the
        /// previous one. With multiple set, a separate source plays without stopping, so effects
        /// overlap.
        /// </summary>
        public void PlaySE (string audioName, bool multiple = false)
        {
            if (multiple) {
                _PlaySE (audioName, _seMultipleAudioSource, false);
            } else {
                _PlaySE (audioName, _seAudioSource, true);
            }
        }

        public void StopSE ()
        {
            if (null != _seAudioSource) {
                _seAudioSource.Stop ();
            }
        }

        protected void _PlaySE (string audioName, AudioSource audioSource, bool stop)
        {
            if (string.IsNullOrEmpty (audioName))
            {
                Debug.LogWarning ("* invalid se audio type");
                return;
            }
            if (null == audioSource)
            {
                Debug.LogWarning ("* null se audio source");
                return;
            }

            if (stop) {
                audioSource.Stop ();
            }

            var path = _audioSettings.seDirectoryPath + audioName;
            // PlayOneShot leaves the source's clip unchanged and lets sounds layer on the same
            // source.
            audioSource.PlayOneShot (Resources.Load <AudioClip> (path));
        }

        public void PlayBGM (string audioName)
        {
            if (string.IsNullOrEmpty (audioName))
            {
                Debug.LogWarning ("* invalid bgm audio type");
                return;
            }
            if (null == _bgmAudioSource)
            {
                Debug.LogWarning ("* null bgm audio source");
                return;
            }

            var path = _audioSettings.bgmDirectoryPath + audioName;
            PlayBGM (Resources.Load <AudioClip> (path));
        }

        /// <summary>
        /// With must have run first: unlike the string overload, this one does not null-check the
        /// BGM source.
        /// </summary>
        public void PlayBGM (AudioClip audioClip)
        {
            if (null == audioClip)
            {
                Debug.LogWarning ("* null audio clip");
                return;
            }
            
            // すでに再生中であれば処理終了
            if (_bgmAudioSource.clip == audioClip && _bgmAudioSource.isPlaying)
            {
                return;
            }
            // Looping keeps the BGM repeating until StopBgm is called or another clip is played.
            _bgmAudioSource.loop = true;
            _bgmAudioSource.clip = audioClip;
            _bgmAudioSource.Play ();
        }
        
        public void StopBgm ()
        {
            if (null != _bgmAudioSource)
            {
                _bgmAudioSource.Stop ();
            }
        }

        public void PlayTune (AudioClip audioClip)
        {
            if (null == audioClip)
            {
                Debug.LogWarning ("* null tune audio clip");
                return;
            }
            // すでに再生中であれば処理終了
            if (_tuneAudioSource.clip == audioClip && _tuneAudioSource.isPlaying)
            {
                return;
            }
            // The BGM is muted rather than stopped, so it keeps playing silently and is heard
            // again when StopTune unmutes it.
            _bgmAudioSource.mute = true;
            _durationTime = audioClip.length;
            _tuneAudioSource.clip = audioClip;
            _tuneAudioSource.Play ();
        }

        public void PauseTune (bool pause)
        {
            if (pause) {
                _tuneAudioSource.Pause ();
            } else {
                _tuneAudioSource.UnPause ();
            }
        }
        
        public void StopTune ()
        {
            if (_tuneAudioSource != null) {
                _tuneAudioSource.Stop ();
                _bgmAudioSource.mute = false;
            }
        }

        /// <summary>
        /// Clip length minus playback position; for example, a 30 s tune at 12.5 s gives 17.5.
        /// </summary>
        public float TuneRemainingTime ()
        {
            return _durationTime - _tuneAudioSource.time;
        }

        /// <summary>
        /// The step is bgmVolume / seconds / 100, so full volume is reached after seconds × 100
        /// FadeTune calls. For example, bgmVolume 0.8 over 2 s gives a step of 0.004, which takes
        /// 200 calls. With a positive bgmVolume, seconds = 0 makes the step infinite, so the first
        /// FadeTune jumps straight to full volume.
        /// </summary>
        public void FadeInitTune (float seconds)
        {
            _fadeVolume = (_audioSettings.bgmVolume / seconds) / 100f;
            _tuneAudioSource.volume = 0;
        }
        
        /// <summary>
        /// Adds one step, capped at bgmVolume so the last call lands exactly on it.
        /// </summary>
        public void FadeTune ()
        {
            if (_tuneAudioSource.volume + _fadeVolume > _audioSettings.bgmVolume)
            {
                _tuneAudioSource.volume = _audioSettings.bgmVolume;
            } else
            {
                _tuneAudioSource.volume += _fadeVolume;
            }
        }
        
        public static AudioPlayer Instance {
            get { return _instance ?? (_instance = new AudioPlayer ()); }
        }
    }
}
