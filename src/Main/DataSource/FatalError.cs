/*
 * Exception type for server errors that must stop normal flow, built from a ResponseError whose
 * code maps onto FatalErrorType.
 */
using System;

namespace Main.DataSource
{
    public class FatalError : Exception
    {
        public FatalErrorType type;
        public string title = string.Empty;
        public string text = string.Empty;

        /// <summary>
        /// A null title or text becomes an empty string. The code is cast to the enum without a
        /// range check.
        /// </summary>
        public static FatalError CreateFrom(ResponseError error)
        {
            return new FatalError
            {
                type = (FatalErrorType)error.code,
                title = error.title ?? string.Empty,
                text = error.text ?? string.Empty,
            };
        }

        /// <summary>
        /// Only FORCE_APP_UPDATE and MAINTENANCE qualify; a null error or any other code returns
        /// false.
        /// </summary>
        public static bool OccurredFrom(ResponseError error)
        {
            if (error == null) {
                return false;
            }

            switch ((FatalErrorType)error.code) {
            case FatalErrorType.FORCE_APP_UPDATE:
            case FatalErrorType.MAINTENANCE:
                return true;
            default:
                return false;
            }
        }
    }
}
