/*
 * Shows an estimate's PDF report inside a WebView through a bundled PDF.js viewer, and offers
 * signing and printing from the options menu. Each resume runs the view model's load command. When
 * that command emits, the report bytes are written to a fixed cache file and the viewer page is
 * pointed at that file. The WebView stays invisible until a page has loaded and a further 1.5
 * seconds have passed. Printing reads the same cache file, so it relies on the load handler having
 * written it.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.WebViewClients;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Adapters;
using ValroNix.MobileCore.ViewModels.Estimates;
using static ValroNix.MobileCore.ViewModels.SignaturePad;
using ReactiveUI;
using Splat;
using EightBot.BigBang.Droid.Views;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Droid.Enums;
using System.Threading.Tasks;

namespace ValroNix.Droid.Fragments.Estimate
{
    internal class ViewEstimateReport : SupportFragmentBase<MobileCore.ViewModels.Estimates.ViewEstimateReport>
    {
        private WebView _webView;
        private EventWebViewClient _webViewClient;
        private ProgressBar _loading;
        private Switch _includePhotos;
        /// <summary>
        /// Set from the start of a load emission's handling until its finally block, and checked by
        /// the load filter. Any emission that arrives while the file write is still awaited is
        /// dropped rather than queued.
        /// </summary>
        private bool loadingPdf;

        public ViewEstimateReport(int estimateId)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.ViewEstimateReport(estimateId);
        }

        /// <summary>
        /// Leaves ViewModel unassigned, yet OnResume and BindControls dereference it, so it must be
        /// set before they run.
        /// </summary>
        public ViewEstimateReport()
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            HasOptionsMenu = true;
            // Runs on every resume, not only the first, so the report is re-fetched and
            // re-rendered each time the fragment returns to the foreground.
            ViewModel.LoadEstimateReport.Execute(null);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Activity.RequestedOrientation = ScreenOrientation.Portrait;
            View view = inflater.Inflate(Resource.Layout.ViewEstimateReport, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			Activity.MenuInflater.Inflate(Resource.Menu.ViewEstimateReport, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.SignatureMenuItem:
                    // Taps before the report has loaded are swallowed: the item still returns
                    // true, so the base class never sees it.
                    if (ViewModel.HasLoaded)
					{
                        ViewModel.AddSignatureCommand.Execute(null);
                    }
                    return true;
                case Resource.Id.PrintMenuItem:
                    if (ViewModel.HasLoaded)
					{
                        ViewModel.PrintCommand.ExecuteIfCan();
                    }
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        protected override void SetupUserInterface(View view)
        {
            _webView = view.FindViewById<WebView>(Resource.Id.WebView);
            var webSettings = _webView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.SetPluginState(WebSettings.PluginState.On);
			webSettings.AllowFileAccessFromFileURLs = true;
			webSettings.AllowUniversalAccessFromFileURLs = true;
            webSettings.BuiltInZoomControls = true;
            webSettings.DomStorageEnabled = true;

            _webViewClient = new EventWebViewClient();
            _webView.SetWebViewClient(_webViewClient);

            // Kept hidden until the PageLoaded handler reveals it.
            _webView.Visibility = ViewStates.Invisible;

            _includePhotos = view.FindViewById<Switch>(Resource.Id.IncludePhotosSwitch);
            _loading = view.FindViewById<ProgressBar>(Resource.Id.Loading);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.IncludePhotos, c => c._includePhotos.Checked).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);


            // Reacts to each result of the load command by writing the report bytes to disk and
            // loading the viewer.
            this.WhenAnyObservable(x => x.ViewModel.LoadEstimateReport)
                .Where(_ => !loadingPdf).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    loadingPdf = true;
                    try
                    {
                        // With no report bytes nothing is written or loaded. The finally block
                        // still clears the flag.
                        if (ViewModel.EstimateReport == null)
                            return;

                        // Uses a fixed name, so each load overwrites the previous file. The print
                        // handler builds the same path.
                        var tempPdfPath = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, "EstimateReport.pdf");

                        // The write runs on a background thread so the main thread is not blocked.
                        // Execution resumes afterwards for the WebView calls.
                        await Task.Run(() =>
                        {
                            File.WriteAllBytes(tempPdfPath, ViewModel.EstimateReport);
                        });

                        // Clears both memory and disk caches, so the viewer cannot show an earlier
                        // copy of the same file URL.
                        _webView.ClearCache(true);

                        _webView.LoadUrl("file:///android_asset/PdfJs/web/viewer.html?file=file://" + tempPdfPath);

                    }
                    catch (Exception e)
                    {
                        // Failures are only logged; the WebView keeps whatever it showed before.
                        Console.WriteLine("Failed to load PDF in WebView due to exception: \n" + e);
                    }
                    finally { loadingPdf = false; }
                }).DisposeWith(ControlBindings.Value);

            // Delays the reveal by 1.5 seconds on the task pool, then switches back to the main
            // thread to change visibility.
            this.WhenAnyObservable(x => x._webViewClient.PageLoaded)
                .Delay(TimeSpan.FromSeconds(1.5), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(url =>
                {
                    _webView.Visibility = ViewStates.Visible;
                }).DisposeWith(ControlBindings.Value);

            // Only true values pass, so the dialog appears when the flag becomes true and not when
            // it is reset.
            this.WhenAnyValue(x => x.ViewModel.NoEstimateReportFound).Where(notFound => notFound)
                .ObserveOn(RxApp.MainThreadScheduler).Subscribe(async notFound =>
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "No Report Found", 
                                                                    "No report found for this estimate",
                                                                    Strings.Common_Ok, null, null, 
                                                                    Colors.Orange.ToNative());
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.AddSignatureCommand)
                .ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
                {
                    SwitchToFragment(new SignaturePad(ViewModel.EstimateId, SignatureType.Estimate));
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.NavigateToPrintCommand)
                .ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ =>
                {
                    // GetSystemService may return null or another type, and both cases lead to the
                    // unsupported-printing dialog.
                    var printMgr = Activity.GetSystemService(Android.Content.Context.PrintService) as Android.Print.PrintManager;
                    if (printMgr == null)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Printing is not supported", 
                                                                        "This device does not support printing", 
                                                                        Strings.Common_Ok, null, null, 
                                                                        Colors.Orange.ToNative());
                        return;
                    }

					var tempPdfPath = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, "EstimateReport.pdf");

                    // The view model's title serves as both the print job name and the adapter's
                    // document name. The adapter reads the PDF at the cached path.
                    printMgr.Print(ViewModel.Title, new PdfPrintDocumentAdapter(ViewModel.Title, tempPdfPath), null);
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
