/*
 * Shows a payable's report as a PDF inside a WebView and offers print and pay-in-full menu
 * actions. Each resume runs the view model's LoadPayableReport command, and when it emits, the
 * report bytes are written to a fixed file in the activity's cache directory and opened in a
 * PDF.js viewer page bundled in the app assets. Printing reads that same cache file, so it depends
 * on an earlier load having written it. The view model's IsLoading, IsPaid and
 * NoPayableReportFound values drive the progress bar, a success dialog that pops the back stack,
 * and a not-found dialog. Every subscription is disposed with ControlBindings.
 */
using System;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Print;
using Android.Graphics;

using ReactiveUI;
using Splat;

using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Droid.WebViewClients;
using EightBot.BigBang.Extensions;

using ValroNix.Droid.Views;
using ValroNix.Droid.Activities;

using ValroNix.Droid.Adapters;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.ViewModels.Accounting;

using VmInvoicing = ValroNix.MobileCore.ViewModels.Invoicing;

namespace ValroNix.Droid.Fragments.Invoicing
{
    /// <summary>
    /// Preserve with AllMembers keeps the linker from stripping members that are only reached at
    /// runtime, such as the ones named in the binding expressions.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    class ViewPayable : SupportFragmentBase<VmInvoicing.ViewPayable>
    {
        #region Controls

        WebView _webView;
        EventWebViewClient _webViewClient;
        ProgressBar _loading;

        #endregion

        #region Data

        /// <summary>
        /// True while a report is being written to disk and handed to the WebView, so
        /// LoadPayableReport emissions that arrive during that work are filtered out.
        /// </summary>
        bool loadingPdf;

        #endregion

        #region Constructors

        public ViewPayable(Payable payable)
        {
            // The view model is built from the payable passed in; the parameterless constructor
            // below does not assign ViewModel.
            ViewModel = new VmInvoicing.ViewPayable(payable);
        }

        public ViewPayable()
        {

        }

        #endregion

        #region Lifecycle

        public override void OnResume()
        {
            base.OnResume();

            // Setting this makes Android call OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;

            // Runs on every resume, so coming back to this screen reloads and redisplays the
            // report.
            ViewModel.LoadPayableReport.Execute(null);
        }

        #endregion

        #region OnCreateX

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Invoicing_ViewPayable, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        #endregion
 
        #region Menus
        
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.Print_Pay, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.PrintPO:
                    // Menu actions are ignored until the report has loaded, but the item still
                    // counts as handled.
                    if (ViewModel.HasLoaded)
                    {
                        ViewModel.PrintCommand.Execute(null);
                    }
                    return true;

                case Resource.Id.PayInFull:
                    if (ViewModel.HasLoaded)
                    {
                        ViewModel.PayInFullCommand.Execute(null);
                    }
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region SetupUserInterface

        protected override void SetupUserInterface(View view)
        {
            _webView = view.FindViewById<WebView>(Resource.Id.WebView);

            var webSettings = _webView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.AllowFileAccessFromFileURLs = true;
            webSettings.AllowUniversalAccessFromFileURLs = true;
            webSettings.BuiltInZoomControls = true;
            webSettings.DomStorageEnabled = true;

            // Kept in a field so BindControls can observe its PageLoaded events.
            _webViewClient = new EventWebViewClient();

            _webView.SetWebViewClient(_webViewClient);
            _webView.SetWebChromeClient(new WebChromeClient());

            _loading = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
        }

        #endregion

        #region BindControls

        protected override void BindControls()
        {
            // The view model's title is shown in the action bar.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            // Reacts to each result of LoadPayableReport, skipping emissions that arrive while an
            // earlier one is still being loaded.
            this.WhenAnyObservable(x => x.ViewModel.LoadPayableReport)
                .Where(_ => !loadingPdf)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    try
                    {
                        loadingPdf = true;

                        // With no report bytes nothing is written, and the finally block still
                        // clears loadingPdf.
                        if (ViewModel.PayableReport == null) return;

                        // The name never changes, so each load overwrites the previous report, and
                        // the print handler reads this same path.
                        string tempPdfPath = Path.Combine(Activity.CacheDir.AbsolutePath, "PayableReport.pdf");

                        //save pdf to local android file system
                        await Task.Run(() => { File.WriteAllBytes(tempPdfPath, ViewModel.PayableReport); });

                        // Because the URL is identical on every load, the cache is cleared to keep
                        // the viewer from showing an earlier report.
                        _webView.ClearCache(true);

                        _webView.LoadUrl("file:///android_asset/PdfJs/web/viewer.html?file=file://" + tempPdfPath);
                    }
                    catch (Exception ex)
                    {
                        // Failures are only logged to the console; no message is shown to the
                        // user.
                        System.Console.WriteLine("Failed to load PDF in WebView due to exception: \n" + ex);
                    }
                    finally
                    {
                        loadingPdf = false;
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // Pay-in-full results are acted on only when IsPaid is already true at the time the
            // command emits.
            this.WhenAnyObservable(x => x.ViewModel.PayInFullCommand)
                .Where(_ => ViewModel.IsPaid)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(Activity,
                       "Success",
                       $"Invoice {ViewModel.Payable.Number} has been paid in full.",
                       Strings.Common_Ok);

                    // Runs only after the success dialog is dismissed, returning to the previous
                    // screen.
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings.Value);

            // The WebView is made visible 1.5 seconds after a page finishes loading. The delay
            // runs on the task pool, and the result is moved back to the main thread before
            // touching the view.
            this.WhenAnyObservable(x => x._webViewClient.PageLoaded)
                .Delay(TimeSpan.FromSeconds(1.5), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe((url) =>
                {
                    _webView.Visibility = ViewStates.Visible;
                })
                .DisposeWith(ControlBindings.Value);

            // Only true values reach the dialog, so a false value never shows it.
            this.WhenAnyValue(x => x.ViewModel.NoPayableReportFound)
                .Where(notFound => notFound == true)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async notFound =>
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "No Payable Found",
                        "No report found for this payable",
                        Strings.Common_Ok, background: Colors.Orange.ToNative());
                })
                .DisposeWith(ControlBindings.Value);


            this.WhenAnyObservable(x => x.ViewModel.NavigateToPrintCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    var printMgr = Activity.GetSystemService(Android.Content.Context.PrintService) as PrintManager;
                    // Devices without a print service get an alert instead of a print job.
                    if (printMgr == null)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Printing is not supported",
                            "This device does not support printing",
                            Strings.Common_Ok, background: Colors.Orange.ToNative());
                        return;
                    }

                    string docPath = Path.Combine(Activity.CacheDir.AbsolutePath, "PayableReport.pdf");

                    // The view model's title is used both as the print job name and as the
                    // adapter's document name.
                    printMgr.Print(ViewModel.Title, new PdfPrintDocumentAdapter(ViewModel.Title, docPath), null);
                })
                .DisposeWith(ControlBindings.Value);
        }

        #endregion
    }
}
