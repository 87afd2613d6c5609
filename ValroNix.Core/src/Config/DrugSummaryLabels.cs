/*
 * Action-menu texts and a section header for the drug summary screen.
 */
namespace ValroNix.Core.Config
{
    public static class DrugSummaryLabels
    {
        public const string ActionMenuItemSaveThisDrug = "Save this Drug";
        public const string ActionMenuItemShareThisSummary = "Share this Summary";
        public const string ActionMenuItemSaveComparison = "Save Comparison";
        public const string ActionMenuItemRemoveFromComparison = "Remove from Comparison";

        public const string FullLabelSectionHeader = "FULL LABEL INFORMATION";
    }
}
