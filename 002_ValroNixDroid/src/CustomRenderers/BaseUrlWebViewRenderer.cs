using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace ValroNix.Droid.CustomRenderers
{
    /// <summary>
    /// Adds nothing to WebViewRenderer beyond the context constructor.
    /// </summary>
    public class BaseUrlWebViewRenderer : WebViewRenderer
    {
        public BaseUrlWebViewRenderer(Context context) : base(context)
        {
        }
    }
}
