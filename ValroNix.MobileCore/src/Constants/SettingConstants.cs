using System;

namespace ValroNix.MobileCore.Constants
{
    /// <summary>
    /// Values used when the server's app settings do not provide them.
    /// </summary>
    public static class SettingConstants
    {
        public static readonly DateTimeOffset StartDateOfEstimateRentarelTaxFallback = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.FromHours(-5));
    }
}
