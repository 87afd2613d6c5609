/*
 * List header and clear menu text for the interaction checker screen.
 */
namespace ValroNix.Core.Config
{
    public static class InteractionLabels
    {
        public const string ListItems = "MY SELECTIONS:";
        // Right Menu
        public const string ActionMenuNameClearList = "Clear All";
    }
}
