/*
 * Describes one float parameter by its ID and its minimum, maximum and default values, given to
 * the constructor or read from a binary stream.
 */
namespace live2d {
    public class ParamDefFloat : ISerializableV2 {
        private float minValue = 0f;
        private float maxValue = 0f;
        private float defaultValue = 0f;
        private ParamID paramID = null;

        public ParamDefFloat() {
        }

        public ParamDefFloat(ParamID pid, float min, float max, float defaultV) {
            paramID = pid;
            minValue = min;
            maxValue = max;
            defaultValue = defaultV;
        }

        /// <summary>
        /// Fields are read in the order min, max, default, then the ID object; the cast throws if
        /// the stream yields an object of another type.
        /// </summary>
        public void readV2(BReader br) {
            minValue = br.readFloat();
            maxValue = br.readFloat();
            defaultValue = br.readFloat();
            paramID = (ParamID)br.readObject();
        }

        public float getMinValue() {
            return minValue;
        }

        public float getMaxValue() {
            return maxValue;
        }

        public float getDefaultValue() {
            return defaultValue;
        }

        public ParamID getParamID() {
            return paramID;
        }
    }
}
