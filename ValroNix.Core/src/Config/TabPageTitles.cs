/*
 * Page titles for the main tabs, plus an array listing all of them.
 */
namespace ValroNix.Core.Config
{
    public static class TabPageTitles
    {
        public const string Home = "Drug Summary Lookup";
        public const string Compare = "Comparison List";
        public const string Interactions = "Interaction Checker";
        public const string PillIdentifier = "Pill Identifier";
        public const string Notifications = "Notifications";

        /// <summary>
        /// Lists the five titles in tab order; a new title is not in All unless added here.
        /// </summary>
        public static readonly string[] All = { Home, Compare, Interactions, PillIdentifier, Notifications };
    }
}
