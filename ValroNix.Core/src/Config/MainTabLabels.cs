/*
 * Short tab-bar captions; TabPageTitles holds the longer page titles for the same tabs.
 */
namespace ValroNix.Core.Config
{
    public static class MainTabLabels
    {
        public const string Home = "Home";
        public const string Compare = "Compare";
        public const string Interactions = "Interactions";
        public const string PillIdentifier = "Pill ID";
        public const string Notifications = "Notifications";
    }
}
