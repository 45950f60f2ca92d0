/*
 * Holds one parameter's pivot values and count, read from a stream or set together, plus a cached
 * parameter index tied to an init version. tmpPivotIndex and tmpT are plain scratch fields that
 * callers store and read back.
 */
namespace live2d {
    public class ParamPivots : ISerializableV2 {
        /// <summary>
        /// Marks an unresolved index; getParamIndex returns it until setParamIndex_ stores an index
        /// for the current version.
        /// </summary>
        internal const int PARAM_INDEX_NOT_INIT = -2;

        private int _paramIndex = PARAM_INDEX_NOT_INIT;

        private int pivotCount = 0;

        private ParamID paramID;

        private float[] pivotValue;

        private int tmpPivotIndex = 0;

        private float tmpT = 0f;

        private int indexInitVersion = -1;

        internal ParamPivots() {
        }

        public void readV2(BReader br) {
            paramID = (ParamID)br.readObject();
            pivotCount = br.readInt();
            pivotValue = (float[])br.readObject();
        }

        /// <summary>
        /// A version mismatch resets the cache; e.g. stored with version 3, a call with 4 returns
        /// -2, and later calls with 3 also return -2.
        /// </summary>
        internal int getParamIndex(int initVersion) {
            if (indexInitVersion != initVersion) {
                _paramIndex = PARAM_INDEX_NOT_INIT;
            }
            return _paramIndex;
        }

        internal void setParamIndex_(int index, int initVersion) {
            _paramIndex = index;
            indexInitVersion = initVersion;
        }

        internal ParamID getParamID() {
            return paramID;
        }

        internal void setParamID(ParamID v) {
            paramID = v;
        }

        internal int getPivotCount() {
            return pivotCount;
        }

        internal float[] getPivotValue() {
            return pivotValue;
        }

        /// <summary>
        /// The count is stored as given, not taken from the array's length.
        /// </summary>
        internal void setPivotValue(int _pivotCount, float[] _values) {
            pivotCount = _pivotCount;
            pivotValue = _values;
        }

        internal int getTmpPivotIndex() {
            return tmpPivotIndex;
        }

        internal void setTmpPivotIndex(int v) {
            tmpPivotIndex = v;
        }

        internal float getTmpT() {
            return tmpT;
        }

        internal void setTmpT(float t) {
            tmpT = t;
        }
    }
}
