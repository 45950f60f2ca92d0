/*
 * Turns an integer class number into a newly constructed object of the matching type. Unmatched
 * numbers are logged through skipClass, and the method returns null for them, so callers must
 * check the result. The constants hold format version numbers, an end-of-file marker value and
 * special class numbers.
 */
using live2d.io;

namespace live2d {
    internal class FileFormat2 {
        public const int LIVE2D_FORMAT_VERSION_V2_6_INTIAL = 6;

        public const int LIVE2D_FORMAT_VERSION_V2_7_OPACITY = 7;


        public const int LIVE2D_FORMAT_VERSION_V2_8_TEX_OPTION = 8;


        public const int LIVE2D_FORMAT_VERSION_V2_9_AVATAR_PARTS = 9;


        public const int LIVE2D_FORMAT_VERSION_V2_10_SDK2 = 10;


        public const int LIVE2D_FORMAT_VERSION_V2_11_SDK2_1 = 11;


        /// <summary>
        /// This equals the V2_11 value, the highest version listed above.
        /// </summary>
        public const int LIVE2D_FORMAT_VERSION_AVAILABLE = 11;

        public const int LIVE2D_FORMAT_EOF_VALUE = -2004318072;

        public const int NULL_NO = 0;

        public const int ARRAY_NO = 23;

        public const int OBJECT_REF = 33;

        /// <summary>
        /// This only logs the number. It returns nothing, so newInstance hands the caller null
        /// afterwards.
        /// </summary>
        private static void skipClass(int classNo) {
            UtDebug.print("FileFormat1 :: not implemented classNo : {0}\n", classNo);
        }

        public static object newInstance(int classNo) {
            // Every number below 60 is unsupported, and each of these three bands logs it and
            // returns null.
            if (classNo < 40) {
                skipClass(classNo);
                return null;
            }
            if (classNo < 50) {
                skipClass(classNo);
                return null;
            }
            if (classNo < 60) {
                skipClass(classNo);
                return null;
            }
            // Only 65 through 70 build objects in this band; for example, 68 yields a BDAffine.
            if (classNo < 100) {
                switch (classNo) {
                    case 65:
                        return new BDBoxGrid();
                    case 66:
                        return new PivotManager();
                    case 67:
                        return new ParamPivots();
                    case 68:
                        return new BDAffine();
                    case 69:
                        return new AffineEnt();
                    case 70:
                        return new DDTexture();
                    default:
                        skipClass(classNo);
                        return null;
                }
            }
            if (classNo < 150) {
                switch (classNo) {
                    case 131:
                        return new ParamDefFloat();
                    case 132:
                    // These break out of the switch instead of returning, so they reach the
                    // log-and-null path below, like any unmatched number from 100 to 149.
                    case 134:
                    case 135:
                        break;
                    case 133:
                        return new PartsData();
                    case 136:
                        return new ModelImpl();
                    case 137:
                        return new ParamDefSet();
                    case 142:
                        return new AvatarPartsItem();
                }
            }
            // This is reached for 150 and above, and for any unmatched number from 100 to 149.
            skipClass(classNo);
            return null;
        }
    }
}
