/*
 * Back navigation label.
 */
namespace ValroNix.Core.Config
{
    public static class NavigationLabels
    {
        public const string Back = "Back";
    }
}
