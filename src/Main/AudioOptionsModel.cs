using System;

namespace Main
{
    /// <summary>
    /// Volumes from 0 to 100. The Float names give the same values as a 0..1 volume.
    /// </summary>
    [Serializable]
    public class AudioOptionsModel
    {
        public const float MAX_VOLUME = 100f;

        public int bgmVolume = 80;
        public int voiceVolume = 100;

        public float bgmVolumeFloat {
            get { return bgmVolume / MAX_VOLUME; }
        }

        public float voiceVolumeFloat {
            get { return voiceVolume / MAX_VOLUME; }
        }

        /// <summary>
        /// A muted voice is not fetched.
        /// </summary>
        public bool voiceEnabled {
            get { return voiceVolume > 0; }
        }
    }
}
