// Stand-in for Android.Webkit.WebView: a view that shows web content; nothing is rendered.
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public partial class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }
    }
}
