/*
 * Texts for clearing recent drugs and describing whether cellular data may be used for updates.
 */
namespace ValroNix.Core.Config
{
    public static class SettingsLabels
    {
        public const string ClearRecent = "Clear Recently Viewed Drugs";
        /// <summary>
        /// On and off messages end in two line breaks so the general message can follow.
        /// </summary>
        public const string onMessage = "Data updates will be delivered if you are on a WiFi or cellular data connection.\n\n";
        public const string offMessage = "Data updates will be delivered only if you are on a Wifi connection.\n\n";

        public const string generalMessage = "Manage the overall use of cellular data in this app at\nDevice Settings | Cellular | Use Cellular Data for: mobileRENTAREL";
    }
}
