/*
 * Turns Unix-epoch milliseconds into a local DateTime; for example, 86,400,000 is one day after
 * the epoch.
 */
using System;

namespace fentedor.Util
{
    public class DateUtil
    {
        public static DateTime TimestampToDateTime(long timestampMilliSeconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestampMilliSeconds).ToLocalTime();
        }
    }
}
