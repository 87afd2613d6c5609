/*
 * Registers BasePageRenderer as the Android renderer for every Xamarin.Forms Page; it passes the
 * context to PageRenderer and adds nothing of its own.
 */
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using ValroNix;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(Xamarin.Forms.Page), typeof(ValroNix.Droid.CustomRenderers.BasePageRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class BasePageRenderer : PageRenderer
    {

        public BasePageRenderer(Context context) : base(context)
        { 
        }   
    }
}
