/*
 * Holds a speech preset record: an id, an emotion type, an agent id and voice parameters.
 * XPreset.ToJsonString packs the parameters into a one-key JSON object keyed by the preset name,
 * and appends the emotion values as one quoted string built by XPresetEmotion.ToString when an
 * emotion is set.
 */
using System;
using System.Globalization;

namespace Main
{
    [Serializable]
    public class AITalkPresetMaster
    {
        /// <summary>
        /// Voice parameters for the speech preset.
        /// </summary>
        [Serializable]
        public class XPreset
        {
            public string name = string.Empty;
            public float volume = 2.0f;
            public float speed = 1.0f;
            public float pitch = 1.0f;
            public float intonation = 1.0f;
            public int poseShortSentence = 150;
            public int poseLongSentence = 370;
            public int poseEndSentence = 800;
            /// <summary>
            /// Null leaves out the last array element, so the emitted array has seven entries
            /// instead of eight.
            /// </summary>
            public XPresetEmotion emotion;

            /// <summary>
            /// Emits {"name":[volume,speed,pitch,intonation,short,long,end(,"J:..,A:..,S:..")]}.
            /// Numbers are written with a decimal point whatever the culture; the name is not escaped.
            /// </summary>
            public string ToJsonString () {
                var c = CultureInfo.InvariantCulture;
                // With name "a", the default values and no emotion, this gives
                // {"a":[2,1,1,1,150,370,800]}.
                return "{\"" + name + "\":" +
                    "[" + volume.ToString (c) + "," + speed.ToString (c) + "," + pitch.ToString (c) + "," + intonation.ToString (c) + "," +
                    poseShortSentence + "," + poseLongSentence + "," + poseEndSentence +
                    (null != emotion ? ",\"" + emotion.ToString () + "\"" : string.Empty) +
                    "]}";
            }
        }

        [Serializable]
        public class XPresetEmotion
        {
            public float joy;
            public float angry;
            public float sadness;

            public override string ToString ()
            {
                var c = CultureInfo.InvariantCulture;
                // For example, joy 0.5, angry 0 and sadness 1 give "J:0.5,A:0,S:1".
                return "J:" + joy.ToString (c) + ",A:" + angry.ToString (c) + ",S:" + sadness.ToString (c);
            }
        }

        public int id;
        public int emotionType;
        public string agentId;
        public XPreset preset;
    }
}
