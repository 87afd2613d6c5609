/*
 * Compile-time constants and read-only flags that set app-wide limits, input delays, database file
 * names, service endpoints, credentials and analytics or tracking switches for the rest of the
 * app.
 */
namespace ValroNix.Core.Config
{
    public static class AppSettings
    {
        public const string ApplicationName = "mobileRENTAREL";
        public const string V2AppVersionStart = "1.0.7.0";
        /// <summary>
        /// Count caps. Several ErrorMessages texts carry a {0} slot that fits them: formatting
        /// CompareItemsLimitReached with 8 gives "a maximum of 8 drugs".
        /// </summary>
        public const int SearchLimit = 100;
        public const int RecentItemsLimit = 10;
        public const int SavedDrugsLimit = 50;
        public const int CompareGroupsLimit = 25;
        public const int CompareItemsLimit = 8;
        public const int InteractionsDrugLimit = 50;
        /// <summary>
        /// These three delays are in milliseconds, but TimeBetweenDbSyncAttempts is in seconds, so
        /// mixing the units would make a wait 1000 times off.
        /// </summary>
        public const int InteractionAddDrugTypeTimeSpan = 600;  // milliseconds, 0.6 seconds
        public const int ImprintTextTimeSpan = 600; // milliseconds, 0.6 seconds
        public const int DrugSummaryLookupTimeSpan = 450;  // milliseconds, 0.45 seconds
        public const int TimeBetweenDbSyncAttempts = 10; // 10 seconds between db sync attempts
        /// <summary>
        /// Format pattern: string.Format with 3 gives "Group [3]".
        /// </summary>
        public const string DefaultCompareGroupName = "Group [{0}]";
        public const string ValroNixDataDbName = "ValroNixData.db3";
        /// <summary>
        /// The {0} slot gives one user database file per filled-in value, e.g. "abc" yields
        /// "UserData_abc.db3".
        /// </summary>
        public const string ValroNixUserDbName = "UserData_{0}.db3";
        /// <summary>
        /// A wildcard file pattern, not a format string; the asterisk matches any text between the
        /// prefix and ".db3".
        /// </summary>
        public const string LegacyUserDbNamePattern = "ValroNixUserInfo*.db3";
        public const string AuthenticationServiceId = "rentarel.mobile.auth";
        public const string ContactUsEmail = "support@druginfo.example";
        public const string TrackingUpdatedBy = "MobileApp";
        public const string PillImagesVirtualDirectory = "pillimages/";
        public const string PillImagesThumbNailDirectory = "thumbnails/";

        // AppCenter (Analytics and Push notifications)
        public const string AppCenter_SenderID = "<appcenter-sender-id>";
        public const string MobileServiceUrl = "https://mobile.druginfo.example/v2";
        public const string AdminLogin = "admin@druginfo.example";
        public const string AdminPassword = "<admin-password>";

        #region Platform specific end settings
        public const string AppCenter_AndroidSecret = "<appcenter-android-secret>";
        public const string AppCenter_iOSSecret = "<appcenter-ios-secret>";

        #endregion

        /// <summary>
        /// These are static readonly rather than const, so other assemblies read them at run time
        /// instead of copying them in when they compile.
        /// </summary>
        public static readonly bool AnalyticsEnabled = true;
        public static readonly bool PushNotificationsEnabled = true;
        public static readonly bool InternalEventTrackingEnabled = true;
        public static readonly bool ExternalEventTrackingEnabled = true;
    }
}
