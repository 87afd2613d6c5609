// Stand-in for the WebView's page loading and its clients: LoadUrl keeps the address and, on the main
// looper, tells the clients the page started (progress 10), then that it finished (progress 100). A
// "javascript:" address runs script in the page shown and loads nothing. No page is fetched or rendered. The
// host may tap the page's file input (ChooseFiles): the chrome client is asked for files, and its answer kept.
using System;
using Android.Graphics;
using Android.OS;

namespace Android.Webkit
{
    public partial class WebView
    {
        WebViewClient _webViewClient = new WebViewClient();
        WebChromeClient _webChromeClient = new WebChromeClient();
        int _loads;

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The address of the page shown (or being loaded).</summary>
        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _webViewClient = client ?? new WebViewClient();

        public void SetWebChromeClient(WebChromeClient client) => _webChromeClient = client ?? new WebChromeClient();

        /// <summary>Nothing is cached: no page is fetched.</summary>
        public void ClearCache(bool includeDiskFiles)
        {
        }

        /// <summary>What the page's file input holds: the files the app last gave it.</summary>
        public string ChosenFiles { get; private set; }

        /// <summary>For the host: the user taps the page's file input, and the page asks its chrome client for files.</summary>
        public void ChooseFiles() => _webChromeClient.OnShowFileChooser(this, new FileInput(this), null);

        sealed class FileInput : Java.Lang.Object, IValueCallback
        {
            readonly WebView _page;

            public FileInput(WebView page) => _page = page;

            public void OnReceiveValue(Java.Lang.Object value) => _page.ChosenFiles = value?.ToString();
        }

        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            Url = url;
            var load = ++_loads;
            var main = new Handler(Looper.MainLooper);
            main.Post(() =>
            {
                if (load != _loads)
                {
                    return;
                }
                _webViewClient.OnPageStarted(this, url, null);
                _webChromeClient.OnProgressChanged(this, 10);
                main.Post(() =>
                {
                    if (load != _loads)
                    {
                        return;
                    }
                    _webChromeClient.OnProgressChanged(this, 100);
                    _webViewClient.OnPageFinished(this, url);
                });
            });
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }

        /// <summary>A page asks for files; false lets the web view cancel the request.</summary>
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public abstract class FileChooserParams : Java.Lang.Object
        {
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>How a web view treats its pages: it keeps what it is told.</summary>
    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings()
        {
        }

        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool AllowFileAccessFromFileURLs { get; set; }

        public bool AllowUniversalAccessFromFileURLs { get; set; }

        public bool BuiltInZoomControls { get; set; }

        PluginState _pluginState;
        RenderPriority _renderPriority;

        public void SetPluginState(PluginState state) => _pluginState = state;

        public void SetRenderPriority(RenderPriority priority) => _renderPriority = priority;

        public sealed class PluginState : Java.Lang.Object
        {
            PluginState()
            {
            }

            public static PluginState On { get; } = new PluginState();
        }

        public sealed class RenderPriority : Java.Lang.Object
        {
            RenderPriority()
            {
            }

            public static RenderPriority High { get; } = new RenderPriority();
        }
    }
}
