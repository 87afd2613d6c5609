/*
 * Confirmation prompt texts and their button captions for removing, clearing, deleting, resetting,
 * logging out and exiting. Separate constants hold the same "Clear All" text for each screen.
 */
namespace ValroNix.Core.Config
{
    public static class PromptMessages
    {
        public const string RemoveDrugFromCurrentComparison = "Remove drug from current comparison?";

        /// <summary>
        /// Quoted {0}: formatting with "Group [2]" gives: Are you sure you want to delete list
        /// "Group [2]"?
        /// </summary>
        public const string DeleteCompareGroup = "Are you sure you want to delete list \"{0}\"?";
        public const string UpdateCompareGroup = "List name already exists.";
        /// <summary>
        /// LoadExistingCompareGroup warns that opening a saved group clears the current one;
        /// compare InfoMessages.LoadComparisonList.
        /// </summary>
        public const string LoadExistingCompareGroup = "This will clear the current comparison. Are you sure?";
        public const string ClearAllCompareInfo = "Would you like to clear the entire comparison list?";
        public const string ClearAllRecentItems = "Are you sure you want to clear recently viewed drugs?";
        public const string DeleteAllSavedDrugsInfo = "Would you like to delete the entire Saved Drugs list?";
        public const string DeleteAllSavedComparisonsInfo = "Would you like to delete the entire Saved Comparisions list?";
        public const string ResetPillIdentifier = "Clear the current search?";

        public const string ResetPillidentifierButton = "Clear All";

        public const string ClearAllButton = "Clear All";
        public const string DeleteAllButton = "Delete All";

        public const string ClearAllInteractionDrugList = "Would you like to clear the entire interaction list?";
        public const string ClearAllInteractionButton = "Clear All";

        public const string CancelButton = "Cancel";
        /// <summary>
        /// Uses a typographic apostrophe, not a plain ASCII quote.
        /// </summary>
        public const string logout = "Are you sure you’d like to logout?";
        public const string YesButton = "Yes";
        public const string NoButton = "No";
        public const string ExitApp = "Do you want to exit MobileRENTAREL?";
    }
}
