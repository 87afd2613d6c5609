/*
 * Shared menu texts for starting and leaving edit mode.
 */
namespace ValroNix.Core.Config
{
    public static class CommonMenuLabels
    {
        public const string Edit = "Edit";
        public const string Cancel = "Cancel";
    }
}
