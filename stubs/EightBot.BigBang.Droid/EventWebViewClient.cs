// Stand-in for EightBot.BigBang.Droid's web view client, written from 002's callers: PageLoaded gives
// the address of each page the web view finishes loading.
using System;
using System.Reactive.Subjects;
using Android.Webkit;

namespace EightBot.BigBang.Droid.WebViewClients
{
    public class EventWebViewClient : WebViewClient
    {
        readonly Subject<string> _pageLoaded = new Subject<string>();

        public IObservable<string> PageLoaded => _pageLoaded;

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            _pageLoaded.OnNext(url);
        }
    }
}
