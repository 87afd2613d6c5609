/*
 * Menu texts for the comparison-items edit mode.
 */
namespace ValroNix.Core.Config
{
    public static class CompareItemsEditLabels
    {
        public const string ClearAllMenuName = "Clear All";
        public const string DoneMenuName = "Done";
    }
}
