/*
 * Applies the app's button looks. An extension method tints an ImageButton orange. Static helpers
 * give a StateButton one background drawable and one text color, taken from the shared Colors
 * palette and converted to Android colors with ToNative. Callers pick a helper per button state;
 * the helpers keep no state and need no order.
 */
using Android.Graphics;
using Android.Widget;
using EightBot.BigBang.Droid.Views;

using ValroNix.Droid.Constants;
using ValroNix.MobileCore.Enums;

using ValroNix.MobileCore.Values;
using Splat;

namespace ValroNix.Droid.Themes
{
    public static class ButtonThemes
    {
        /// <summary>
        /// Returns the same button, so the call can be chained where the button is created.
        /// </summary>
        public static ImageButton Stylize(this ImageButton button)
        {
            button.SetColorFilter(Colors.Orange.ToNative());

            return button;
        }

        /// <summary>
        /// Each StateButton helper pairs one drawable resource with one text color. Some helpers
        /// share a drawable and differ only in text color, such as the two that use
        /// borderWhiteFillRedText.
        /// </summary>
        public static void StylizeButtonWhiteFill(StateButton button)
        {
            button.SetBackgroundResource(Resource.Drawable.borderWhiteFillBlackText);
            button.SetTextColor(Colors.Orange.ToNative());
        }

        public static void StylizeButtonWhiteFillNoBorder(StateButton button)
        {
            button.SetBackgroundResource(Resource.Drawable.borderWhiteFillRedText);
            button.SetTextColor(Colors.Orange.ToNative());
        }

        public static void StylizeButtonWhiteFillNoBorderBlackText(StateButton button)
        {
            button.SetBackgroundResource(Resource.Drawable.borderWhiteFillRedText);
            button.SetTextColor(Colors.Black.ToNative());
        }

        public static void StylizeButtonOrangeFill(StateButton button)
        {
            button.SetBackgroundResource(Resource.Drawable.redBorderRedFillWhiteText);
            button.SetTextColor(Colors.White.ToNative());
        }

        public static void StylizeButtonOrangeFillBlackText(StateButton button)
        {
            button.SetBackgroundResource(Resource.Drawable.redBorderRedFillWhiteText);
            button.SetTextColor(Colors.Black.ToNative());
        }

        /// <summary>
        /// Only changes the look with a grey-bordered drawable and mid-grey text; it does not touch
        /// the button's enabled state.
        /// </summary>
        public static void StylizeButtonDisabled(StateButton button)
        {
            button.SetBackgroundResource(Resource.Drawable.greyBorderOffWhiteFillMiddleGreyText);
            button.SetTextColor(Colors.MidGray.ToNative());
        }
    }
}
