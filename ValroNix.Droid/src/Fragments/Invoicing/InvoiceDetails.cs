/*
 * Shows one invoice on Android. A support fragment wraps the shared invoice view model, fills
 * date, price and status views from it, and renders the invoice PDF in a WebView through a bundled
 * pdf.js viewer page. It also turns view-model commands into fragment navigation, confirmation
 * dialogs and the system print dialog. SetupUserInterface stores the views in fields that the
 * bindings and handlers in BindControls later read, and every subscription is added to
 * ControlBindings. OnResume runs LoadCommand, and the report bytes it yields reach the screen
 * through a cache file that UpdateWebView writes, which printing reuses as well.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;


using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Print;
using Android.App;

using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Adapters;
using ValroNix.Droid.Themes;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.Droid.Fragments.Estimate;
using ValroNix.Droid.Fragments.Commissions;
using ValroNix.MobileCore.Enums;

using ReactiveUI;
using Splat;

namespace ValroNix.Droid.Fragments.Invoicing
{
	/// <summary>
	/// Fragment for one invoice; its behaviour comes from
	/// MobileCore.ViewModels.Invoicing.InvoiceDetails, which either the constructor below or the
	/// caller assigns.
	/// </summary>
	public class InvoiceDetails : SupportFragmentBase<MobileCore.ViewModels.Invoicing.InvoiceDetails>
	{
		#region Outlets

		/// <summary>
		/// Action buttons; each one's click, enabled state and, for four of them, highlight state
		/// are driven by view-model bindings in BindControls.
		/// </summary>
		StateButton _paidInFull, 
		            _splitPayment,
                    _commissions,
                    _resendInvoice,
                    _markAsVoid,
                    _viewEstimate;

		/// <summary>
		/// Labels whose text comes from the view model's formatted properties; the two label fields
		/// are located but never bound here.
		/// </summary>
		TextView _sentLabel,
                 _dueLabel,
		         _sentDate, 
                 _dueDate,
		         _daysUntilDue,
                 _totalPrice,
                 _remainingPrice;

        /// <summary>
        /// On-screen viewer that loads the pdf.js page pointed at the cached invoice PDF.
        /// </summary>
        WebView _webView;

        /// <summary>
        /// Shown while ViewModel.IsLoading is true and hidden otherwise.
        /// </summary>
        ProgressBar _loading;

		#endregion

		#region Constructors

		/// <summary>
		/// fromEstimate is kept by the view model and later decides whether "view estimate" pops
		/// back or opens a new estimate screen.
		/// </summary>
		public InvoiceDetails(int invoiceId, bool fromEstimate)
		{
			ViewModel = new MobileCore.ViewModels.Invoicing.InvoiceDetails(invoiceId, fromEstimate);
		}

		/// <summary>
		/// Android re-creates fragments through a public parameterless constructor; this one
		/// assigns no ViewModel.
		/// </summary>
		public InvoiceDetails()
		{
		}

		#endregion

		#region Lifecycle

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates with a null root, so the layout is not attached to container here; the base
            // call follows and its return value is discarded in favour of this view.
            var view = inflater.Inflate(Resource.Layout.Invoicing_InvoiceDetails, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

		public override void OnResume()
		{
			base.OnResume();

			// Shows the up arrow in the action bar, which OnOptionsItemSelected passes to the base
			// class through its default case.
			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

			// Needed for OnCreateOptionsMenu to be called; it is set on every resume.
			HasOptionsMenu = true;

            // Runs on every resume, so returning from notes, split payment or commissions reloads
            // the invoice and its report.
            ViewModel.LoadCommand.Execute(null);
		}

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Uses the activity's inflater rather than the one passed in; the generic menu
            // supplies the notes and print items handled below.
            Activity.MenuInflater.Inflate(Resource.Menu.Generic_Menu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.Generic_MenuNotes:
                    
                    ViewModel.NotesCommand.Execute(null);

                    return true;
                
                case Resource.Id.Generic_MenuPrint:

                    // A print tap before the report has loaded does nothing, but it still returns
                    // true so the tap counts as handled.
                    if (ViewModel.InvoiceReportHasLoaded)
                    {
                        ViewModel.PrintCommand.Execute(null);
                    }

                    return true;

                default:
                    // Any other item, such as the up arrow, goes to the base class.
                    return base.OnOptionsItemSelected(item);
            }
        }

        #endregion

        #region Setup and Binding

        protected override void SetupUserInterface(View view)
		{
			// Each StateButton gets a styler per state: normal is white, highlighted is orange and
			// disabled is greyed; the view model's highlight flags switch between the first two.
			_paidInFull = view.FindViewById<StateButton>(Resource.Id.Invoicing_InvoiceDetailsPaidInFull);
			_paidInFull.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;
			_paidInFull.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
			_paidInFull.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

			_splitPayment = view.FindViewById<StateButton>(Resource.Id.Invoicing_InvoiceDetailsSplitPayment);
			_splitPayment.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;
			_splitPayment.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
			_splitPayment.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

            _commissions = view.FindViewById<StateButton>(Resource.Id.Invoicing_InvoiceDetailsCommissions);
            _commissions.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;
            _commissions.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
            _commissions.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

            // Void and view-estimate start orange and get no highlighted styler, since no
            // highlight state is bound for them.
            _markAsVoid = view.FindViewById<StateButton>(Resource.Id.Invoicing_VoidInvoice);
            _markAsVoid.StylizeButtonNormal = ButtonThemes.StylizeButtonOrangeFill;
            _markAsVoid.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

            _viewEstimate = view.FindViewById<StateButton>(Resource.Id.Invoicing_InvoiceDetailsViewEstimate);
            _viewEstimate.StylizeButtonNormal = ButtonThemes.StylizeButtonOrangeFill;
            _viewEstimate.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

			_resendInvoice = view.FindViewById<StateButton>(Resource.Id.Invoicing_InvoiceDetailsResend);
			_resendInvoice.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;
			_resendInvoice.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
			_resendInvoice.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

			_sentLabel = view.FindViewById<TextView>(Resource.Id.Invoicing_InvoiceDetailsSentLabel);
            _sentDate = view.FindViewById<TextView>(Resource.Id.Invoicing_InvoiceDetailsSentDate);
			_dueLabel = view.FindViewById<TextView>(Resource.Id.Invoicing_InvoiceDetailsDueLabel);
            _dueDate = view.FindViewById<TextView>(Resource.Id.Invoicing_InvoiceDetailsDueDate);
            _daysUntilDue = view.FindViewById<TextView>(Resource.Id.Invoicing_InvoiceDetailsDaysUntilDue);
            _totalPrice = view.FindViewById<TextView>(Resource.Id.Invoicing_InvoiceDetailsTotalPrice);
            _remainingPrice = view.FindViewById<TextView>(Resource.Id.Invoicing_InvoiceDetailsRemainingPrice);

            _webView = view.FindViewById<WebView>(Resource.Id.InvoicingDetailsWebView);

            var settings = _webView.Settings;
            settings.JavaScriptEnabled = true;
            settings.AllowFileAccessFromFileURLs = true;
            settings.AllowUniversalAccessFromFileURLs = true;
            settings.BuiltInZoomControls = true;
            settings.DomStorageEnabled = true;

            settings.SetRenderPriority(WebSettings.RenderPriority.High);

            // A plain WebChromeClient handles the page's script dialogs and progress using default
            // behaviour.
            _webView.SetWebChromeClient(new WebChromeClient());

            _loading = view.FindViewById<ProgressBar>(Resource.Id.InvoicingDetailsLoading);
        }

		protected override void BindControls()
		{
            // The invoice title is shown as the action bar title.
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
			    .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.DueDateFormatted, c => c._dueDate.Text)
				.DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.SentDateFormatted, c => c._sentDate.Text)
                .DisposeWith(ControlBindings);

            // DaysLateFormatted fills the days-until-due label; its colour is set separately from
            // IsLate further down.
            this.OneWayBind(ViewModel, vm => vm.DaysLateFormatted, c => c._daysUntilDue.Text)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.TotalPriceFormatted, c => c._totalPrice.Text)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.RemainingPriceFormatted, c => c._remainingPrice.Text)
                .DisposeWith(ControlBindings);

            // BindCommand wires each button's click to the command, while the IsEnabled bindings
            // below set the enabled state directly.
            this.BindCommand(ViewModel, vm => vm.CommissionsCommand, c => c._commissions)
                .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vm => vm.PaidInFullCommand, c => c._paidInFull)
                .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vm => vm.SplitPaymentCommand, c => c._splitPayment)
                .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vm => vm.VoidCommand, c => c._markAsVoid)
                .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vm => vm.ResendCommand, c => c._resendInvoice)
                .DisposeWith(ControlBindings);

            // Each IsEnabled flag from the view model sets its button's Enabled value, which picks
            // the disabled styler when false.
            this.OneWayBind(ViewModel, vm => vm.IsEnabledVoid, c => c._markAsVoid.Enabled)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsNavigateToEstimateEnabled, c => c._viewEstimate.Enabled)
               .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vm => vm.NavigateToEstimateCommand, c => c._viewEstimate)
               .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsEnabledCommissions, c => c._commissions.Enabled)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsEnabledPaidInFull, c => c._paidInFull.Enabled)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsEnabledSplitPayment, c => c._splitPayment.Enabled)
				.DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsEnabledSendInvoice, c => c._resendInvoice.Enabled)
                .DisposeWith(ControlBindings);

            // Highlight flags move commissions, split payment and resend between white and orange
            // fill.
            this.OneWayBind(ViewModel, vm => vm.IsHighlightedCommissions, c => c._commissions.HighlightedState)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsHighlightedSplitPayment, c => c._splitPayment.HighlightedState)
                .DisposeWith(ControlBindings);

            this.OneWayBind(ViewModel, vm => vm.IsHighlightedResendInvoice, c => c._resendInvoice.HighlightedState)
                .DisposeWith(ControlBindings);

            // ##
            // COMMANDS

            this.WhenAnyObservable(x => x.ViewModel.NavigateToEmailCommand)
                .Where(x => !ViewModel.IsLoading && ViewModel.Invoice != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Chooses the email screen by what the invoice came from. An estimate id
                    // emails that one estimate; a quote with estimate ids emails all of them; a
                    // quote with none, or an invoice with neither id, raises a user error.
                    if (ViewModel.Invoice.EstimateId != null)
                    {
                        // GetValueOrDefault is safe here because EstimateId was just checked for
                        // null.
                        SwitchToFragment(new EmailEstimateContainer(ViewModel.Invoice.InvoiceId, ViewModel.Invoice.EstimateId.GetValueOrDefault(), EmailType.Invoice));
                    }
                    else if (ViewModel.Invoice.QuoteId != null)
                    {
                        if (ViewModel.Invoice.QuoteEstimateIds.Any())
                        {
                            // This overload takes the estimate id list first and the invoice id
                            // second, the reverse of the single-estimate call.
                            SwitchToFragment(new EmailEstimateContainer(ViewModel.Invoice.QuoteEstimateIds, ViewModel.Invoice.InvoiceId, EmailType.Invoice));
                        }
                        else
                        {
                            // UserError.Throw sends the message through ReactiveUI's user-error
                            // handling and does not open the email screen.
                            UserError.Throw("Cannot email an invoice without estimates.");
                        }
                    }
                    else
                    {
                        UserError.Throw("Cannot email an invoice without estimates.");
                    }
                })
				.DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.ShowPaidInFullCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
				{
					// Only the left button ("Yes") confirms the paid-in-full change; Cancel, or
					// any other result, leaves the invoice untouched.
					var result = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Mark Invoice As Paid",
                        "This invoice will be marked as Paid-in-Full.  Are you sure?", "Yes", null, "Cancel", default(Android.Graphics.Color));

					if (result == SelectedModalAlertViewButton.LeftButton)
						ViewModel.ProcessPaidInFullCommand.Execute(null);
				})
				.DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.NavigateToEstimateCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // When this screen was opened from an estimate, that estimate is already on
                    // the back stack, so it pops back to it instead of opening a second copy.
                    if (ViewModel.FromEstimate)
                    {
                        ViewModel.NavigateBackCommand.Execute(null);
                    }
                    else
                    {
                        // The true flag is passed to EstimatesMenu together with the invoice's
                        // estimate id; the button is enabled only while
                        // IsNavigateToEstimateEnabled holds.
                        SwitchToFragment(
                            new EstimatesMenu(ViewModel.Invoice.EstimateId.Value, true));
                    }
                })
                .DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.ProcessPaidInFullCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Once paid-in-full processing emits, the fragment leaves this screen by
                    // popping the back stack.
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.NavigateToSplitPaymentCommand)
				.Where(_ => ViewModel.Invoice != null)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{                    
				    // Split payment works from the invoice id alone; the Where above drops the
				    // signal while no invoice is loaded.
				    SwitchToFragment(new SplitPayment(ViewModel.InvoiceId));
				})
				.DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.ShowVoidCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    var result = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Void Invoice",
                        "Are you sure you want to void this invoice? This action cannot be undone.", "Yes", null, "Cancel", default(Android.Graphics.Color));

                    if (result == SelectedModalAlertViewButton.LeftButton)
                        ViewModel.ProcessVoidCommand.Execute(null);
                })
                .DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.NavigateToNotesCommand)
                .Where(_ => ViewModel.Invoice != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The notes screen is told how to return: VoidInvoice when it was reached
                    // during a void, otherwise Invoice.
                    SwitchToFragment(new Notes(ViewModel.InvoiceId, ViewModel.Invoice.Number, 
                        ViewModel.BackNavigates, ViewModel.FromEstimate, ViewModel.IsVoiding ? PopType.VoidInvoice : PopType.Invoice));

                    // Reset after opening notes so a later, ordinary notes visit is not treated as
                    // part of a void.
                    ViewModel.IsVoiding = false;
                })
                .DisposeWith(ControlBindings);
            
            // --

            this.WhenAnyObservable(x => x.ViewModel.NavigateToCommissionListCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(estimateId =>
                {
                    // The command's output value is the estimate id whose commissions are listed.
                    SwitchToFragment(new CommissionList(estimateId));
                })
                .DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.NavigateToSelectEstimateCommand)
                .Where(x => ViewModel.Invoice != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // An invoice without a quote passes 0 as the quote id.
                    SwitchToFragment(new SelectEstimateList(ViewModel.Invoice.QuoteId.HasValue ? ViewModel.Invoice.QuoteId.Value : 0));
                })
                .DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings);

            // --

            this.WhenAnyValue(x => x.ViewModel.IsLate)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLate =>
                {
                    if (isLate)
                    {
                        // Red marks an overdue invoice; black is used otherwise, including the
                        // first value emitted before loading.
                        _daysUntilDue.SetTextColor(MobileCore.Values.Colors.AlertRed.ToNative());
                    }
                    else
                    {
                        _daysUntilDue.SetTextColor(MobileCore.Values.Colors.Black.ToNative());
                    }
                })
                .DisposeWith(ControlBindings);

            // --

            this.WhenAnyValue(x => x.ViewModel.InvoiceReport)
                .Where(invoiceReport => invoiceReport != null)
                .Subscribe(async result => 
            {
                // Each non-null report replaces the viewer contents; the null value emitted before
                // loading is filtered out.
                await UpdateWebView(_webView, result);
            })
            .DisposeWith(ControlBindings);

            // --

            this.WhenAnyValue(x => x.ViewModel.NoInvoiceReportFound)
                .Where(notFound => notFound)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async notFound => 
            {
                // Shown each time NoInvoiceReportFound becomes true; the dialog has only an OK
                // button and its result is ignored.
                await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "No Invoice Found", "No Invoice Found. Please check your network connection.", MobileCore.Values.Strings.Common_Ok, null, null, MobileCore.Values.Colors.Orange.ToNative());
            })
            .DisposeWith(ControlBindings); 

            // --

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => 
            {
                // Gone rather than Invisible, so the bar takes no layout space while hidden.
                _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            })
            .DisposeWith(ControlBindings);

            // --

            this.WhenAnyObservable(x => x.ViewModel.GetPhotoToggleInfoCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
            {
                // Asked before each print: "Yes" (the left button) includes photos in the PDF, and
                // any other answer excludes them.
                var includePhotos = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Include Photos?", 
                    "Would you like to attach photos to this invoice?",  MobileCore.Values.Strings.Common_Yes, null, MobileCore.Values.Strings.Common_No, MobileCore.Values.Colors.Orange.ToNative());

                ViewModel.IncludePhotosInPdf = (includePhotos == SelectedModalAlertViewButton.LeftButton);

                // Awaited so that PrintableInvoiceReport is filled before the print step reads it.
                await ViewModel.LoadPrintableInvoiceReportCommand.ExecuteAsync();

                ViewModel.NavigateToPrintCommand.Execute(null);
            })
            .DisposeWith(ControlBindings);
            
            // --

            this.WhenAnyObservable(x => x.ViewModel.NavigateToPrintCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
            {
                // The same cache file name that UpdateWebView writes, so the print adapter reads
                // what the call below stores there.
                var tempPdfPath = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, "InvoiceReport.pdf");

                // A separate WebView set up like the on-screen one; it is never added to the
                // layout and mainly serves to drive UpdateWebView.
                var _printableInvoiceReportWebView = new WebView(Context);

                var settings = _printableInvoiceReportWebView.Settings;
                settings.JavaScriptEnabled = true;
                settings.AllowFileAccessFromFileURLs = true;
                settings.AllowUniversalAccessFromFileURLs = true;
                settings.BuiltInZoomControls = true;
                settings.DomStorageEnabled = true;

                settings.SetRenderPriority(WebSettings.RenderPriority.High);

                _printableInvoiceReportWebView.SetWebChromeClient(new WebChromeClient());

                // After this await, InvoiceReport.pdf holds the printable bytes, replacing the
                // on-screen report's file contents.
                await UpdateWebView(_printableInvoiceReportWebView, ViewModel.PrintableInvoiceReport);
                
                // If the system returns no PrintManager, an alert is shown and the method returns
                // before printing or clearing state.
                if (!(Activity.GetSystemService(Context.PrintService) is PrintManager printMgr))
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Printing is not supported", "This device does not support printing", MobileCore.Values.Strings.Common_Ok, null, null, MobileCore.Values.Colors.Orange.ToNative());
                    return;
                }
                // The print job uses the invoice title as its name and the cached PDF path;
                // default print attributes are used because the last argument is null.
                printMgr.Print(ViewModel.Title, new PdfPrintDocumentAdapter(ViewModel.Title, tempPdfPath), null);

                _printableInvoiceReportWebView = null;
                // Clearing the printable report leaves the next print to load it again through
                // LoadPrintableInvoiceReportCommand.
                ViewModel.PrintableInvoiceReport = null;
            })
            .DisposeWith(ControlBindings);
		}

        /// <summary>
        /// Writes the PDF bytes to the fixed cache file, then points the given WebView at the
        /// bundled pdf.js viewer with that file as its file parameter; it is shared by the
        /// on-screen report and printing.
        /// </summary>
        protected async Task UpdateWebView(WebView webView, byte[] result)
        {
            var tempPdfPath = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, "InvoiceReport.pdf");
            await Task.Run(() =>
            {
                // File IO runs on a pool thread; each call overwrites the previous file
                // completely.
                System.IO.File.WriteAllBytes(tempPdfPath, result);
            });
            // Clearing the cache stops the viewer from showing an older PDF that used the same
            // path.
            webView.ClearCache(true);
            webView.LoadUrl("file:///android_asset/PdfJs/web/viewer.html?file=file://" + tempPdfPath);
        }

		#endregion
	}
}
