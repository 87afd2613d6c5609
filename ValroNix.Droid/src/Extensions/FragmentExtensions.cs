/*
 * Lets a fragment turn its host's navigation drawer on or off. If the host activity is not a
 * MainActivity, or is null, nothing happens.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using ValroNix.Droid.Activities;

namespace ValroNix.Droid.Extensions
{
    public static class FragmentExtensions
    {
        public static void NavigationDrawerEnabled(this Fragment fragment, bool enabled)
        {
            if (fragment.Activity is MainActivity)
            {
                var activity = fragment.Activity as MainActivity;
                activity.NavigationDrawerEnabled = enabled;
            }
        }
    }
}
