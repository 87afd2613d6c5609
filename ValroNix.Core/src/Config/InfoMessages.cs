/*
 * Status, empty-state, progress and confirmation texts shown across comparison, interaction, sync,
 * pill and account screens. Some carry embedded line breaks and quotes for layout, so editing them
 * changes how they wrap on screen. Several texts repeat each other word for word, but each stays
 * its own constant.
 */
namespace ValroNix.Core.Config
{
    public static class InfoMessages
    {
        public const string SearchInProgress = "Searching...";
        public const string LoadingContent = "Loading Content...";

        public const string ComparisonListEmpty = "YOUR COMPARISON LIST IS EMPTY";
        /// <summary>
        /// Starts with two line breaks to leave space above it, and contains its own break before
        /// "and select".
        /// </summary>
        public const string NoComparisonsSelected = "\n\nTo begin a new personalized drug comparison, tap \"+ Add Drug\" below\nand select at least two drugs.";
        /// <summary>
        /// Ends with "OR" so another instruction can be shown after it.
        /// </summary>
        public const string ComparisonLoadList = "To access previously saved or the most popular comparison lists, tap\n \"Open List\" above.\n\nOR";
        public const string OnlyOneComparisonSelected = "Add at least one more drug to begin a comparison.";

        /// <summary>
        /// NoInteractionSelected is for zero selected drugs and SelectOneMoreDrug for one; both ask
        /// for a pair.
        /// </summary>
        public const string NoInteractionSelected = "Add at least two drugs to check for potential interactions.";
        public const string SelectOneMoreDrug = "Add at least one more drug to check for potential interactions.";
        public const string InteractionFound = "Interaction(s) Found";

        public const string SynchronizingData = "Checking for updates...";
        /// <summary>
        /// Both the first-time and upgrade sync texts are identical; changing one does not change
        /// the other.
        /// </summary>
        public const string SynchronizingFirstTime = "First-time app setup. This may take a few minutes.";
        public const string SynchronizingUpgradeV2 = "First-time app setup. This may take a few minutes.";
        public const string SynchronizationComplete = "Success! Data is now up to date.";

        public const string PillIdentifierLoad = "Loading Data";

        public const string AccountCreated = "Account Created";
        public const string TempPasswordSent = "Temporary password sent via email";

        public const string CheckInteractions = "Checking Interaction";

        public const string PasswordChanged = "Password Changed";
        public const string EmailChanged = "Email Changed. Please login with the new email address.";
        public const string AccountInformationUpdated = "Account Information Updated";

        /// <summary>
        /// Same wording as PromptMessages.ClearAllCompareInfo.
        /// </summary>
        public const string NewComparisonList = "Would you like to clear the entire comparison list?";
        public const string LoadComparisonList = "Loading a saved list will clear the current list";

        public const string StartNewList = "Start New List";
        /// <summary>
        /// Same text as CompareLandingLabels.ActionMenuNameLoadList.
        /// </summary>
        public const string LoadNewList = "Open List";

        public const string LoadingSections = "Loading sections";
    }
}
