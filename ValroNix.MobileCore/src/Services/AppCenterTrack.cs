using System.Collections.Generic;

namespace ValroNix.MobileCore.Services
{
    /// <summary>
    /// Sends the repository's events to App Center analytics.
    /// </summary>
    public static class AppCenterTrack
    {
        public static void TrackEvent(string eventName, Dictionary<string, string> properties)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, properties);
        }
    }
}
