/*
 * Registers the Android renderer for CustomButton, which draws the button with the stock renderer
 * and clears the native button's padding each time the element changes.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.CustomButton), typeof(ValroNix.Droid.CustomRenderers.CustomButtonRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context)
        {
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            // The base call creates Control, and the padding step below needs it.
            base.OnElementChanged(e);

            // Removes the native button's default padding so the text uses the full bounds.
            Control.SetPadding(0, 0, 0, 0);
        }

        /// <summary>
        /// Property changes only go to the base renderer, and the zero padding is not applied again
        /// here.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
