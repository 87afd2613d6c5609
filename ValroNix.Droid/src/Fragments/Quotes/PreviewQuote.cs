/*
 * Shows a quote's report as a PDF inside a WebView and sends it to the system print service.
 * OnResume runs the view model's LoadCommand. Each LoadCommand result writes the QuoteReport bytes
 * to a fixed cache file and points the bundled PDF.js viewer page at it. The web view client's
 * PageLoaded event then reveals the WebView after a delay. The print menu item runs PrintCommand,
 * and results from NavigateToPrintCommand hand that same cache file to the PrintManager, so
 * printing reads whatever the last load wrote.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Android.Content;
using Android.Views;
using Android.App;
using Android.OS;
using Android.Print;
using Android.Webkit;

using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;

using ValroNix.Droid.Adapters;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Quotes;
using EightBot.BigBang.Droid.Enums;
using ReactiveUI;
using EightBot.BigBang.Droid.WebViewClients;
using Splat;

namespace ValroNix.Droid.Fragments.Quotes
{
    internal class PreviewQuote : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Quotes.PreviewQuote>
    {
        private WebView _webView;
        private EventWebViewClient _webViewClient;
        private Android.Widget.ProgressBar _loading;
        private Android.Widget.Switch _includePhotos;
        /// <summary>
        /// True while a PDF write and load is in progress; LoadCommand results arriving meanwhile
        /// are dropped by the filter in BindControls, not queued.
        /// </summary>
        private bool loadingPdf;

        /// <summary>
        /// The quoteId, possibly null, is passed straight to the view model it creates.
        /// </summary>
        public PreviewQuote(int? quoteId) : base()
        {
            ViewModel = new MobileCore.ViewModels.Quotes.PreviewQuote(quoteId);
        }

        /// <summary>
        /// Creates no view model, so ViewModel must be assigned elsewhere before OnResume
        /// dereferences it.
        /// </summary>
        public PreviewQuote() : base()
        { }

        public override void OnResume()
        {
            base.OnResume();

            HasOptionsMenu = true;
            // Runs on every resume, so the report is reloaded each time the fragment returns to
            // the foreground.
            ViewModel.LoadCommand.Execute(null);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null parent, so the container's layout parameters are not applied to
            // the root view; the base call's returned view is ignored.
            var view = inflater.Inflate(Resource.Layout.PreviewQuote, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Uses the activity's MenuInflater rather than the inflater passed in.
            Activity.MenuInflater.Inflate(Resource.Menu.Printing, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.PrintMenuItem:
                    // When the report has not loaded, the tap is still consumed by returning true,
                    // and nothing happens.
                    if (ViewModel.QuoteReportHasLoaded)
                    {
                        ViewModel.PrintCommand.Execute(null);
                    }
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            _webView = view.FindViewById<WebView>(Resource.Id.ReportWebView);
            var settings = _webView.Settings;
            settings.JavaScriptEnabled = true;
            settings.AllowFileAccessFromFileURLs = true;
            settings.AllowUniversalAccessFromFileURLs = true;
            settings.BuiltInZoomControls = true;
            settings.DomStorageEnabled = true;

            // Kept in a field so BindControls can observe its PageLoaded stream.
            _webViewClient = new EventWebViewClient();
            _webView.SetWebViewClient(_webViewClient);
            _webView.SetWebChromeClient(new WebChromeClient());

            _includePhotos = view.FindViewById<Android.Widget.Switch>(Resource.Id.IncludePhotosSwitch);
            _loading = view.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBar);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel,
                            vm => vm.Title,
                            c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            // Two-way binding keeps the switch and IncludePhotos in step in both directions.
            this.Bind(ViewModel,
                      vm => vm.IncludePhotos,
                      c => c._includePhotos.Checked)
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);

            // Fires on each LoadCommand result and skips any result that arrives while a previous
            // write is still running.
            this.WhenAnyObservable(x => x.ViewModel.LoadCommand)
                .Where(_ => !loadingPdf)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    loadingPdf = true;
                    try
                    {
                        // Returning here still runs the finally block, so the flag is reset.
                        if (ViewModel.QuoteReport == null)
                            return;

                        // Fixed file name: each load overwrites the previous report, and the print
                        // handler reads this same path.
                        String tempPdfPath = Path.Combine(Activity.CacheDir.AbsolutePath, "EstimateReport.pdf");
                        
                        // Write bytes to PDF
                        await Task.Run(() =>
                        {
                            // Runs on a pool thread so the file write does not block the main
                            // thread.
                            File.WriteAllBytes(tempPdfPath, ViewModel.QuoteReport);
                        });

                        // Load bytes into PDF.JS and display
                        _webView.ClearCache(true);
                        // The URL is identical on every load, so the cache is cleared first to
                        // keep the viewer from showing the previous file.
                        _webView.LoadUrl("file:///android_asset/PdfJs/web/viewer.html?file=file://" + tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        // Failures are only logged; the user sees no alert and the WebView keeps
                        // its earlier state.
                        System.Console.WriteLine("Failed to load PDF in WebView due to exception: \n" + ex);
                    }
                    finally
                    {
                        loadingPdf = false;
                    }
                }).DisposeWith(ControlBindings.Value);

            // Each page load makes the WebView visible 1.5 seconds later, waiting on the task pool
            // and switching back to the main thread to touch the view.
            this.WhenAnyObservable(x => x._webViewClient.PageLoaded)
                .Delay(TimeSpan.FromSeconds(1.5), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(url => _webView.Visibility = ViewStates.Visible)
                .DisposeWith(ControlBindings.Value);

            // Only true values pass, so the alert appears each time the flag turns true.
            this.WhenAnyValue(x => x.ViewModel.NoQuoteReportFound)
                .Where(notFound => notFound)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async notFound =>
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "No Report Found", "No report found for this estimate", Strings.Common_Ok, null, null, Colors.Orange.ToNative());
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.NavigateToPrintCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    var printMgr = Activity.GetSystemService(Context.PrintService) as PrintManager;

                    // GetSystemService may yield no PrintManager, and that case is reported
                    // instead of printed.
                    if (printMgr == null)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Printing is not supported", "This device does not support printing", Strings.Common_Ok, null, null, Colors.Orange.ToNative());

                        return;
                    }

                    var tempPdfPath = Path.Combine(Activity.CacheDir.AbsolutePath, "EstimateReport.pdf");

                    // The adapter reads the cache file written by the load handler, titled with
                    // the view model's Title.
                    printMgr.Print(ViewModel.Title, new PdfPrintDocumentAdapter(ViewModel.Title, tempPdfPath), null);
                })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
