/*
 * Registers a renderer for BaseUrlWebView that passes the context to the stock WebViewRenderer and
 * leaves all rendering to it.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.BaseUrlWebView), typeof(ValroNix.Droid.CustomRenderers.BaseUrlWebViewRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    public class BaseUrlWebViewRenderer : WebViewRenderer
    {
        public BaseUrlWebViewRenderer(Context context) : base(context)
        {
        }
    }
}
