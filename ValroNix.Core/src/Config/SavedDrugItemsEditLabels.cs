/*
 * Edit-mode menu texts for the saved drugs list.
 */
namespace ValroNix.Core.Config
{
    public static class SavedDrugItemsEditLabels
    {
        public const string ClearAllMenuName = "Clear All";
        public const string EditMenuName = "Edit";
        public const string DoneMenuName = "Done";
    }
}
