/*
 * Adds an extension that marks an EditText as required through its hint.
 */
using Android.Graphics;
using Android.Text;
using ValroNix.MobileCore.Values;
using Splat;

namespace ValroNix.Droid.Themes
{
    public static class EditTextThemes
    {
        public static void StylizeRequiredField(this Android.Widget.EditText editText)
        {
            // Parses the text as HTML and appends an asterisk, so a hint "Name" becomes "Name*",
            // shown in orange.
            editText.HintFormatted = Html.FromHtml(string.Format("{0}*", editText.Hint));
            editText.SetHintTextColor(Colors.Orange.ToNative());
        }
    }
}
