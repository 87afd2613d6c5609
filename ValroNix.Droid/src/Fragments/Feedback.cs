/*
 * Shows a web page inside a fragment, loading whatever URL the view model's LoadFeedback command
 * emits each time the fragment resumes. A nested WebChromeClient turns page progress into two Rx
 * streams, one while loading and one at 100 percent. BindControls uses these streams to cross-fade
 * the web view against a progress bar, and to hide the page's first header element with injected
 * JavaScript. File inputs on the page reach the fragment through the chrome client's two chooser
 * entry points; the fragment opens an image picker and answers the stored page callback in
 * OnActivityResult. SetupUserInterface has to run before BindControls, because the bindings
 * subscribe to the chrome client it creates.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EightBot.AnimExt;
using EightBot.AnimExt.Droid;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels;
using ReactiveUI;
using Exception = System.Exception;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Gravity = Android.Views.GravityFlags;
using Observable = System.Reactive.Linq.Observable;
using Task = System.Threading.Tasks.Task;

namespace ValroNix.Droid.Fragments
{
    class Feedback : SupportFragmentBase<MobileCore.ViewModels.Feedback>
    {
        private WebView _webView;
        private FeedbackWebViewClient _feedbackWebViewClient;
        private FeedbackWebClient _feedbackWebClient;
        private ProgressBar _loading;
	    /// <summary>
	    /// Holds the page's pending chooser callback from the moment the picker opens until
	    /// OnActivityResult answers it. It is cleared after answering, and while it is null any
	    /// chooser result is ignored.
	    /// </summary>
	    private IValueCallback mUploadMessage;
	    /// <summary>
	    /// Records which entry point asked. True means openFileChooser, which takes a single Uri;
	    /// false means OnShowFileChooser, which takes a Uri array.
	    /// </summary>
	    private bool mUploadSingle;
	    /// <summary>
	    /// Request code that lets OnActivityResult tell this fragment's chooser result apart from
	    /// any other activity result.
	    /// </summary>
	    private const int FileChooserResultCode = 42;

        public Feedback()
        {
            ViewModel = new MobileCore.ViewModels.Feedback();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Running the command on every resume reloads the page, because the LoadFeedback
            // subscription in BindControls loads each URL the command emits.
            ViewModel.LoadFeedback.Execute(null);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Feedback, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }
	    protected override void SetupUserInterface(View view)
	    {
            _webView = view.FindViewById<WebView>(Resource.Id.web_view);
            // JavaScript has to be enabled for the javascript: URL in BindControls to hide the
            // header.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;

            // Setting any WebViewClient makes the WebView handle link navigation itself instead of
            // handing it to another app.
            _feedbackWebClient = new FeedbackWebClient();
            _webView.SetWebViewClient(_feedbackWebClient);

		    // Both lambdas store the callback, note the shape of answer it expects and open the
		    // same openable image picker under FileChooserResultCode. A second request that
		    // arrives before the first result replaces the stored callback.
		    _feedbackWebViewClient = new FeedbackWebViewClient((uploadMsg, acceptType, capture) => {
			    mUploadMessage = uploadMsg;
			    mUploadSingle = true;
			    var i = new Intent(Intent.ActionGetContent);
			    i.AddCategory(Intent.CategoryOpenable);
			    i.SetType("image/*");
			    this.StartActivityForResult(Intent.CreateChooser(i, "File Chooser"), FileChooserResultCode);
			},
			(webView, valueCallBack, fileChooserParams) => {
				mUploadMessage = valueCallBack;
				mUploadSingle = false;
				Intent i = new Intent(Intent.ActionGetContent);
				i.AddCategory(Intent.CategoryOpenable);
				i.SetType("image/*");
				this.StartActivityForResult(Intent.CreateChooser(i, "File Chooser"), FileChooserResultCode);
			});
	        _webView.SetWebChromeClient(_feedbackWebViewClient);

		    _loading = view.FindViewById<ProgressBar>(Resource.Id.loading);
	    }
	    public override void OnActivityResult(int requestCode, int resultCode, Intent intent) {
		    // Results carrying any other request code fall through untouched.
		    if (requestCode == FileChooserResultCode) {
			    if (null == mUploadMessage)
				    return;
			    // Only intent.Data is read, so this list holds at most one Uri. For example, a
			    // picked photo gives a one-element array and a cancel gives an empty one.
			    List<Android.Net.Uri> images = new List<Android.Net.Uri>();
				// A cancelled chooser or a missing intent yields null, and an empty array (or null for the older entry point) is still
				// sent. The page's callback must be answered, even with nothing, or later chooser
				// requests can stall.
				Android.Net.Uri result = intent == null || resultCode != (int)Result.Ok ? null : intent.Data;
			    if (result != null)
			    {
					images.Add(result);
			    }            
			    // Single mode sends the bare Uri, which is null on cancel. Array mode sends the
			    // list as an array.
			    if (mUploadSingle)
				    mUploadMessage.OnReceiveValue(result);
			    else
				    mUploadMessage.OnReceiveValue(images.ToArray());
			    // Clearing the callback makes a later stray result return early instead of
			    // answering the same callback twice.
			    mUploadMessage = null;
		    }
	    }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, y => y.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            // Runs every time progress reaches 100. If a page reports 100 more than once, the
            // cache clear, script and fades repeat.
            _feedbackWebViewClient.LoadingFinished
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    _webView.ClearCache(true);
                    // Hides only the first header element in the page's DOM.
                    _webView.LoadUrl("javascript:(function() { " +
                                   "document.getElementsByTagName('header')[0].style.display = 'none';" +
                                   "})()");
                    // The 100 ms pause lets the injected script take effect before the web view
                    // fades in.
                    await Task.Delay(100);
                    _webView.Fade(FadeType.In, 400);
                    _loading.Fade(FadeType.Out, 400);
                })
                .DisposeWith(ControlBindings.Value);

            _feedbackWebViewClient.Loading
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Fades start only from a fully shown or fully hidden state. Many sub-100
                    // progress events therefore trigger one fade instead of restarting it, and a
                    // fade already midway is left alone.
                    if (_webView.Alpha == 1)
                    {
                        _webView.Fade(FadeType.Out, 400);
                    }
                    if (_loading.Alpha == 0)
                    {
                        _loading.Fade(FadeType.In, 400);
                    } 
                })
                .DisposeWith(ControlBindings.Value);

            // Each string emitted by the LoadFeedback command is loaded as a URL, with the cache
            // cleared first.
            this.WhenAnyObservable(x => x.ViewModel.LoadFeedback)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(result =>
                {
                    _webView.ClearCache(true);
                    _webView.LoadUrl(result);
                })
                .DisposeWith(ControlBindings.Value);
        }

        /// <summary>
        /// Adds nothing to the base WebViewClient.
        /// </summary>
        class FeedbackWebClient : WebViewClient
        {
            public FeedbackWebClient()
            {
                
            }
        }
        /// <summary>
        /// A chrome client, not a WebViewClient: it reports load progress and receives the page's
        /// file chooser requests.
        /// </summary>
        class FeedbackWebViewClient : WebChromeClient
        {
            /// <summary>
            /// The subjects stay private and are exposed only through AsObservable, so subscribers
            /// cannot push events into them.
            /// </summary>
            private readonly ISubject<Unit> _loading = new Subject<Unit>();
            private readonly ISubject<Unit> _loadingFinished = new Subject<Unit>();
            private Action<IValueCallback, Java.Lang.String, Java.Lang.String> _callback;
            private Action<WebView, IValueCallback, WebChromeClient.FileChooserParams> _androidFiveCallback;

            public FeedbackWebViewClient(Action<IValueCallback, Java.Lang.String, Java.Lang.String> callback, Action<WebView, IValueCallback, WebChromeClient.FileChooserParams> androidFiveCallback)
            {
                _callback = callback;
                _androidFiveCallback = androidFiveCallback;
            }

            public IObservable<Unit> Loading
            {
                get
                {
                    return _loading.AsObservable();
                }
            }

            public IObservable<Unit> LoadingFinished
            {
                get
                {
                    return _loadingFinished.AsObservable();
                }
            }

            public override void OnProgressChanged(WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);
                // Any value below 100 emits Loading. For example, progress 10, 50, 100 yields two
                // Loading events and one LoadingFinished.
                if (newProgress == 100)
                {
                    _loadingFinished.OnNext(Unit.Default);
                }
                else
                {
                    _loading.OnNext(Unit.Default);
                }
            }

            /// <summary>
            /// This method overrides nothing in WebChromeClient. [Export] is what publishes it to
            /// the Java side under this exact name.
            /// </summary>
            [Java.Interop.Export]
            public void openFileChooser(IValueCallback uploadMsg, Java.Lang.String acceptType, Java.Lang.String capture)
            {
			    _callback(uploadMsg, acceptType, capture);
			}

			// For Android 5.0
			public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
			{
				_androidFiveCallback(webView, filePathCallback, fileChooserParams);
				// Returning true tells the WebView that this client has taken the callback and
				// will answer it.
				return true;
			}
        }
    }
}
