using UnityEngine;

namespace Main
{
    /// <summary>
    /// One line as it plays, with its voice if any.
    /// </summary>
    public class TalkModel
    {
        public const float MIN_SECONDS = 2f;
        public const float SECONDS_PER_CHAR = 0.15f;
        public const float VOICE_PAD_SECONDS = 0.5f;

        protected TalkLogModel _data;

        public TalkModel(TalkLogModel data)
        {
            _data = data;
        }

        public TalkLogModel data {
            get { return _data; }
        }

        public AudioClip audioClip { get; set; }

        /// <summary>
        /// How long the line stays current: the voice's length, or without a voice a time from the
        /// text length, never under MIN_SECONDS.
        /// </summary>
        public float seconds {
            get {
                if (null != audioClip) {
                    return Mathf.Max(MIN_SECONDS, audioClip.length + VOICE_PAD_SECONDS);
                }
                int length = null != _data.saying ? _data.saying.Length : 0;
                return Mathf.Max(MIN_SECONDS, length * SECONDS_PER_CHAR);
            }
        }
    }
}
