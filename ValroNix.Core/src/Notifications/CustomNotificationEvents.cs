/*
 * Names of custom events raised when the tutorial, comparison or interaction checker starts.
 */
namespace ValroNix.Core.Notifications
{
    public static class CustomNotificationEvents
    {
        public const string CompletedGettingStartedTutorial = "CompletedGettingStartedTutorial";
        public const string CompareStarted = "CompareStarted";
        public const string InteractionsCheckerStarted = "InteractionsCheckerStarted";
    }
}
