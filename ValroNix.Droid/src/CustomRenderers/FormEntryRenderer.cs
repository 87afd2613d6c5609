/*
 * Renders FormEntry fields in Android's default bold typeface, applied to the native text control
 * each time the renderer receives an element.
 */
using Android.Content;
using ValroNix.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidTypeface = Android.Graphics.Typeface;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.FormEntry), typeof(ValroNix.Droid.CustomRenderers.FormEntryRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class FormEntryRenderer : EntryRenderer
    {
        public FormEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            var view = (FormEntry)this.Element;
            // Set after the base call so the base element setup does not overwrite it.
            this.Control.Typeface = AndroidTypeface.DefaultBold;
        }
    }
}
