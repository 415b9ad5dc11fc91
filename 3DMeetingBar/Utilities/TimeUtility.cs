/*
 * Converts a DateTime to Unix milliseconds for request timestamps.
 */
using System;

namespace _3DMeetingBar.Utilities
{
    internal static class TimeUtility
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 时间戳: 自 1970-01-01 UTC 起的毫秒数
        /// </summary>
        public static long ToAllTicks(DateTime time)
        {
            // Local and unspecified times are converted to UTC first; fractions of a millisecond
            // are cut off.
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }
    }
}
