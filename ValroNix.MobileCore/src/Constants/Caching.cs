using System;

namespace ValroNix.MobileCore.Constants
{
    /// <summary>
    /// How long cached server data is kept.
    /// </summary>
    public static class Caching
    {
        public static readonly TimeSpan CacheTimeSpanShort = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan CacheTimeSpanWeekLong = TimeSpan.FromDays(7);
    }
}
