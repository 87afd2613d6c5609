using System;

using Android.OS;
using Android.Support.V4.App;

namespace ValroNix.Droid.Extensions
{
    public static class ActivityExtensions
    {
        /// <summary>
        /// Pops all fragments up to the last instance of a given type.
        /// </summary>
        /// <typeparam name="T">What fragment should <b>NOT</b> be removed.</typeparam>
        /// <param name="fragmentActivity">The fragment activity extending Android.Support.V4.App.FragmentActivity.</param>
        public static void PopToLastInstanceOf<T>(this FragmentActivity fragmentActivity) where T : Android.Support.V4.App.Fragment
        {
            // Stays empty when no match is found, and then nothing is popped.
            var popToName = string.Empty;
            var removeFragmentName = typeof(T).Name;

            // Null when the activity or its manager is null; the loop then treats it as zero
            // entries.
            var tags = fragmentActivity?.SupportFragmentManager?.BackStackEntryCount;

            // Iterate in reverse as we are looking for the last instance of and we want to find the lowest index
            // this way we can pop to that location as popping is inclusive.
            for (var i = (tags ?? 0) - 1; i >= 0; i--)
            {
                var entry = fragmentActivity.SupportFragmentManager.GetBackStackEntryAt(i);

                // A match is a prefix match on the type name, ignoring case, so entry names must
                // start with the fragment's class name.
                if (entry.Name.StartsWith(removeFragmentName, StringComparison.OrdinalIgnoreCase))
                {
                    popToName = entry.Name;

                    break;
                }
            }

            if (!string.IsNullOrEmpty(popToName))
                fragmentActivity.SupportFragmentManager.PopBackStack(popToName, 0);
        }
    }
}
