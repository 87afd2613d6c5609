/*
 * Per-result compare toggle texts and a "view all" link label.
 */
namespace ValroNix.Core.Config
{
    public static class SearchResultsLabels
    {
        public const string AddToCompare = "compare";
        public const string RemoveFromCompare = "added";

        public const string ViewAll = "view all";
    }
}
