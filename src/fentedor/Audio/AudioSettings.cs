/*
 * Default folder paths and full volume levels for background music and sound effects.
 */
using UnityEngine.Audio;

namespace fentedor.Audio {
    public class AudioSettings {
        public string bgmDirectoryPath = "Audio/BGM/";
        public string seDirectoryPath = "Audio/SE/";
        public float bgmVolume = 1f;
        public float seVolume = 1f;
	}
}
