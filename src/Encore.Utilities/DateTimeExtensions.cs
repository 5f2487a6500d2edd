using System;

namespace Encore.Utilities
{
    /// <summary>
    /// Time zone conversions of stored (UTC) times.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>The UTC time moved to the local time of a zone that lies offsetHours from UTC.</summary>
        public static DateTime ToLocalTime(this DateTime utcTime, double offsetHours)
        {
            return DateTime.SpecifyKind(utcTime.AddHours(offsetHours), DateTimeKind.Unspecified);
        }
    }
}
