/*
 * Search hint and empty-state texts for the drug summary landing screen.
 */
namespace ValroNix.Core.Config
{
    public static class DrugSummaryLandingLabels
    {
        public const string SearchPlaceholderText = "Enter brand, generic, or pharmacologic class name";

        public const string NoRecentItemsMessageHeader = "Recently Viewed Drugs";
        public const string NoRecentItemsMessageBody = "Browse the RENTAREL database of drug information above.";
    }
}
