/*
 * Display strings for the comparison landing screen: its list header, the right-menu titles, the
 * action-sheet options those menus open, and the headings for personal and popular comparison
 * lists.
 */
namespace ValroNix.Core.Config
{
    public static class CompareLandingLabels
    {
        public const string ListItems = "Drug Selections:";

        // Right Menu (for clarification, the MenuItems are named ActionMenuItem)
        public const string ActionMenuNameLoadList = "Open List";
        public const string ActionMenuNameLoadSave = "Open/Save";
        public const string ActionMenuNameSaveList = "Save/New";

        // ActionSheet Options
        public const string ActionMenuItemSaveComparison = "Save This Comparison";
        /// <summary>
        /// Xamarin.Forms DisplayActionSheet returns the chosen button's text, so code that checks
        /// the choice must compare against these same constants.
        /// </summary>
        public const string ActionMenuItemLoadSavedComparison = "Open Comparison List";
        public const string ActionMenuItemStartNewList = "Start New Comparison";
            
        // None / Placeholder / Populating items
        public const string MyComparisons = "My Comparisons";
        public const string PopularComparisons = "Popular Comparisons";
    }
}
