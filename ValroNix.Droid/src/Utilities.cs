/*
 * Provides extension helpers for activities and support fragments that hide or show the soft
 * keyboard, plus dp-to-pixel conversions. Fragment calls use the fragment's host activity. Each
 * helper silently does nothing when that activity or the input method service is missing.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Fragment = Android.Support.V4.App.Fragment;
using Android.Views.InputMethods;
using Android.Widget;
using System;

namespace ValroNix.Droid
{
    public static class Utilities
    {
        public static void DismissKeyboard(this Activity activity)
        {
            DismissKeyboardInternal(activity);
        }

        /// <summary>
        /// A fragment that is not attached has no activity, and the internal helper then returns
        /// without acting.
        /// </summary>
        public static void DismissKeyboard(this Fragment fragment)
        {
            DismissKeyboardInternal(fragment.Activity);
        }

        private static void DismissKeyboardInternal(Activity activity)
        {
            if (activity == null)
            {
                return;
            }

            var imm = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // Without a focused view there is no window token to hide the keyboard from.
            if (imm == null || activity.CurrentFocus == null)
            {
                return;
            }

            // NotAlways hides the keyboard unless it was shown with the forced flag.
            imm.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// Same steps as the Activity overload, for callers holding a FragmentActivity.
        /// </summary>
        private static void DismissKeyboardInternal(FragmentActivity activity)
        {
            if (activity == null)
            {
                return;
            }

            var imm = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (imm == null || activity.CurrentFocus == null)
            {
                return;
            }

            imm.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
        }

        public static void ShowKeyboard(this Activity activity, EditText focusView)
        {
            ShowKeyboardInternal(activity, focusView);
        }

        public static void ShowKeyboard(this Fragment fragment, EditText focusView)
        {
            ShowKeyboardInternal(fragment.Activity, focusView);
        }

        /// <summary>
        /// Shows the keyboard for focusView; focusView takes focus
        /// before the request.
        /// </summary>
        private static void ShowKeyboardInternal(Activity activity, EditText focusView)
        {
            if (activity == null)
            {
                return;
            }

            var imm = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (imm == null)
            {
                return;
            }

            // Focus is moved first so the input method attaches to this field before it is asked
            // to show.
            focusView.RequestFocus();
            imm.ShowSoftInput(focusView, ShowFlags.Implicit);
        }

        public static int ConvertDpToPixels(Context ctx, int dp)
		{
			// Rounds to the nearest pixel; for example, 15 dp at density 1.5 gives 22.5, which
			// rounds to 22 (Math.Round uses banker's rounding).
			return (int) Math.Round(dp * ctx.Resources.DisplayMetrics.Density);
		}

        public static int ConvertPixelsToDp(Context ctx, float pixelValue)
		{
			// Truncates toward zero instead of rounding; for example, 25 px at density 1.5 gives
			// 16.67, which becomes 16.
			return (int) (pixelValue / ctx.Resources.DisplayMetrics.Density);
		}
    }
}
