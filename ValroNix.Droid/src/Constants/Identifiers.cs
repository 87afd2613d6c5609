/*
 * Holds the GCM sender id that the messaging receiver and service use.
 */
namespace ValroNix.Droid.Constants
{
    static public class Identifiers
    {
        public static string GooglePlayAppId = "YOUR_GCM_SENDER_ID";
    }
}
