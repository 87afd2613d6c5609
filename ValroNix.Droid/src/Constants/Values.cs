/*
 * Holds one app-wide compile-time constant: the default map radius, 2000.
 */
namespace ValroNix.Droid.Constants
{
    public static class Values
    {
        public const double DefaultMapRadius = 2000;
    }
}
