/*
 * Search hint for the interactions drug search.
 */
namespace ValroNix.Core.Config
{
    public static class InteractionsLabels
    {
        public const string SearchPlaceholderText = "Enter brand or generic drug name";
    }
}
