/*
 * Hosts the screen for creating or editing an invoice, with its PDF preview, on top of the
 * EditNewInvoice view model. The view model is built either from an in-memory invoice or from an
 * invoice or quote id. In the id case it is rebuilt from fragment arguments after re-creation.
 * OnCreate starts loading. SetupUserInterface finds the controls and configures a WebView that
 * shows generated PDF bytes through a bundled PDF.js viewer. BindControls wires fields, command
 * results, navigation between list, email and back, and field enabling to the view model,
 * disposing every subscription with ControlBindings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.Droid.Activities;
using ValroNix.Droid.Extensions;
using ValroNix.Droid.Fragments.Estimate;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.MobileCore.ViewModels.Quotes;
using ReactiveUI;
using Splat;
using EstimateList = ValroNix.Droid.Fragments.Estimate.EstimateList;
using QuoteList = ValroNix.Droid.Fragments.Quotes.QuoteList;
using Strings = ValroNix.MobileCore.Values.Strings;
using Colors = ValroNix.MobileCore.Values.Colors;

namespace ValroNix.Droid.Fragments.Invoicing
{
    /// <summary>
    /// Android fragment whose state and logic live in the view model. This class only maps view
    /// model values and command results onto controls, dialogs and fragment navigation.
    /// </summary>
    public class EditNewInvoice : SupportFragmentBase<MobileCore.ViewModels.Invoicing.EditNewInvoice>
    {
        private ProgressBar _progressBar;
        private FloatLabeledEditText _invoiceNumber;
        private FloatLabeledEditText _invoiceTotalPrice;
        private FloatLabeledEditText _invoiceDiscount;
        private WebView _invoicePdfPreview;
        private bool _useCancelButton;

        /// <summary>
        /// Used when an unsaved invoice and its model already exist in memory. No arguments bundle
        /// is written, so after re-creation the view model survives only through the retained
        /// instance. The shouldSave and hasSite flags go straight to the view model, where
        /// ShouldSave later picks the post-save dialog and HasSite hides the discount field and
        /// locks the total.
        /// </summary>
        public EditNewInvoice(Invoice invoice, Models.InvoiceModel invoiceModel, bool shouldSave = false, bool hasSite = false)
        { 
            _useCancelButton = true;
            ViewModel = new MobileCore.ViewModels.Invoicing.EditNewInvoice(invoice, invoiceModel, shouldSave, hasSite);
            // The invoice being edited lives only in memory, so the instance is retained when the
            // activity is re-created.
            RetainInstance = true;
        }

        /// <summary>
        /// Used when starting from a stored invoice or quote id. The same values are written to
        /// Arguments under keys that OnCreate reads back, so a fragment re-created by the
        /// parameterless constructor can rebuild an equivalent view model.
        /// </summary>
        public EditNewInvoice(int invoiceOrQuoteId, bool isQuote, IEnumerable<int> invoiceEstimateIds = null)
        {
            _useCancelButton = false;
            ViewModel = new MobileCore.ViewModels.Invoicing.EditNewInvoice(invoiceOrQuoteId, isQuote, invoiceEstimateIds);
            var args = new Bundle();
            args.PutInt("invoiceOrQuoteId", invoiceOrQuoteId);
            args.PutBoolean("isQuote", isQuote);
            // A null id list is simply not stored. On re-creation Bundle.GetIntArray then returns
            // null, matching the constructor's default.
            if (invoiceEstimateIds != null)
                args.PutIntArray("invoiceEstimateIds", invoiceEstimateIds.ToArray());
            Arguments = args;
        }

        /// <summary>
        /// Parameterless constructor for fragment re-creation; OnCreate rebuilds the view model
        /// from the arguments.
        /// </summary>
        public EditNewInvoice()
        {
            
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated without a parent. The base call still runs so the base class
            // can do its own setup, but its return value is ignored and this inflated view is the
            // one returned.
            var view = inflater.Inflate(Resource.Layout.fragment_edit_new_invoice, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates the shared saving menu through the activity's inflater, which supplies the
            // menu_save item handled below.
            Activity.MenuInflater.Inflate(Resource.Menu.menu_saving, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // FindItem can return null if the menu lacks the item, hence the null-conditional
            // call. The item is disabled, with reduced alpha, while IsSaving is true.
            var item = menu.FindItem(Resource.Id.menu_save);
            item?.SetEnabledWithAlpha(!ViewModel.IsSaving);

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_save:
                    // The keyboard is dismissed before saving. ExecuteIfCan makes the tap a no-op
                    // whenever SaveCommand cannot currently execute.
                    Utilities.DismissKeyboard(this);
                    ViewModel.SaveCommand.ExecuteIfCan();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // ViewModel is null here only when the parameterless constructor ran, meaning Android
            // re-created the fragment. The arguments written by the id constructor are then used
            // to rebuild it.
            if (ViewModel == null && Arguments != null && Arguments.ContainsKey("invoiceOrQuoteId"))
                ViewModel = new MobileCore.ViewModels.Invoicing.EditNewInvoice(Arguments.GetInt("invoiceOrQuoteId"), Arguments.GetBoolean("isQuote"), Arguments.GetIntArray("invoiceEstimateIds"));

            // Loading starts on every OnCreate. Its boolean result is handled by the LoadCommand
            // subscription in BindControls.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnResume()
        {
            base.OnResume();

            // The up arrow and options menu are turned on at each resume rather than once, so they
            // are set again whenever this fragment returns to the foreground.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        protected override void SetupUserInterface(View view)
        {
            // Each control reference is registered with ControlReferences so it is disposed with
            // the view.
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar)
                .DisposeWith(ControlReferences);

            _invoiceNumber = view.FindViewById<FloatLabeledEditText>(Resource.Id.edit_invoice_number)
                .DisposeWith(ControlReferences);

            _invoiceNumber.Hint = Strings.CreateNewInvoice_InvoiceNumber;

            _invoiceTotalPrice = view.FindViewById<FloatLabeledEditText>(Resource.Id.edit_invoice_total_price)
                .DisposeWith(ControlReferences);

            _invoiceTotalPrice.Hint = "Total Price Before Discount and Taxes";

            _invoiceDiscount = view.FindViewById<FloatLabeledEditText>(Resource.Id.edit_invoice_discount)
                .DisposeWith(ControlReferences);

            _invoiceDiscount.Hint = Strings.CreateNewInvoice_CustomerDiscount;

            // When the invoice belongs to a site, the discount field is removed from the layout
            // entirely, not just disabled.
            if (ViewModel.HasSite)
            {
                _invoiceDiscount.Visibility = ViewStates.Gone;
            }

            _invoicePdfPreview = view.FindViewById<WebView>(Resource.Id.invoice_pdf_webview)
                .DisposeWith(ControlReferences);

            var settings = _invoicePdfPreview.Settings;
            settings.JavaScriptEnabled = true;
            settings.AllowFileAccessFromFileURLs = true;
            settings.AllowUniversalAccessFromFileURLs = true;
            settings.BuiltInZoomControls = true;
            settings.DomStorageEnabled = true;

            _invoicePdfPreview.SetWebChromeClient(new WebChromeClient());
        }

        protected override void BindControls()
        {
            // Number and discount are bound both ways. The subtotal is only pushed to the view,
            // because edits to it flow back through the focus handler on _invoiceTotalPrice
            // further down.
            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.InvoiceNumberField, vc => vc._invoiceNumber.Text)
                .DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.InvoiceSubtotalPriceField, vc => vc._invoiceTotalPrice.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.InvoiceDiscountField, vc => vc._invoiceDiscount.Text)
                .DisposeWith(ControlBindings.Value);

            // LoadCommand yields true on success. A false result only shows a network error alert
            // and leaves the user on this screen.
            this.WhenAnyObservable(vc => vc.ViewModel.LoadCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    if (!success)
                    {
                        await this.Activity.ShowModalAlertViewAsync(Strings.Alert_LoadFailed,
                            Strings.AlertMessage_NetworkErrorCheckConnection,
                            Strings.Common_Ok);
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // Three outcomes follow a save. A failure shows an alert. A success with ShouldSave
            // offers to email the new invoice. Any other success navigates back through
            // NavigateBackCommand.
            this.WhenAnyObservable(vc => vc.ViewModel.SaveCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    if (!success)
                    {
                        await this.Activity.ShowModalAlertViewAsync(Strings.Alert_SaveFailed,
                            Strings.AlertMessage_NetworkErrorCheckConnection,
                            Strings.Common_Ok);
                    }
                    else if (ViewModel.ShouldSave)
                    {
                        var dialog = await this.Activity.ShowModalAlertViewAsync("Send Invoice",
                            "The invoice has been created. \nWould you like to email it?",
                            Strings.Common_Ok,
                            Strings.Common_No);

                        // Button1 is the first button passed in, Common_Ok, which leads to the
                        // email screen; Common_No falls through to popping back to a list.
                        if (dialog == EightBot.BigBang.Droid.Enums.SelectedModalAlertViewButton.Button1)
                        {
                            ViewModel.NavigateToEmailCommand.Execute(null);
                        }
                        else if (FragmentManager.Fragments.Any(x => x is EstimateList))
                        {
                            Activity.PopToLastInstanceOf<EstimateList>();
                        }
                        else if (FragmentManager.Fragments.Any(x => x is Invoicing.InvoiceList))
                        {
                            Activity.PopToLastInstanceOf<Invoicing.InvoiceList>();
                        }
                        else if (FragmentManager.Fragments.Any(x => x is QuoteList))
                        {
                            Activity.PopToLastInstanceOf<QuoteList>();
                        }
                    }
                    else
                    {
                        ViewModel.NavigateBackCommand.Execute(null);
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // Raised by the view model when the entered invoice number is already taken. The alert
            // only asks the user to change it, and the form is kept as is.
            this.WhenAnyObservable(vc => vc.ViewModel.DuplicateInvoiceCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    await this.Activity.ShowModalAlertViewAsync( Strings.Alert_DuplicateInvoice,
                            Strings.AlertMessage_DuplicateInvoiceNumberPleaseChangeNumber,
                            Strings.Common_Ok);
                })
                .DisposeWith(ControlBindings.Value);

            // An invoice tied to one estimate opens the email screen for that estimate. One built
            // from a quote with estimates passes the full InvoiceEstimateIds list. A quote with no
            // estimates, or no quote, does nothing. PagePopCount is raised by one so backing out
            // of the email screen also removes this page.
            this.WhenAnyObservable(vc => vc.ViewModel.NavigateToEmailCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    if (ViewModel.Invoice.EstimateId.HasValue)
                    {
                        SwitchToFragment(new EmailEstimateContainer(ViewModel.Invoice.InvoiceId,
                            ViewModel.Invoice.EstimateId.GetValueOrDefault(),
                            MobileCore.Enums.EmailType.Invoice, true)
                        { PagePopCount = ViewModel.PagePopCount + 1 });
                    }
                    else if (ViewModel.Invoice.Quote == null || !ViewModel.Invoice.Quote.Estimates.Any())
                    {
                        return;
                    }
                    else
                    {
                        SwitchToFragment(new EmailEstimateContainer(ViewModel.InvoiceEstimateIds,
                            ViewModel.Invoice.InvoiceId,
                            MobileCore.Enums.EmailType.Invoice, true)
                        { PagePopCount = ViewModel.PagePopCount + 1 });
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // CancelCommand reports whether there are unsaved changes. With none, it navigates
            // back at once. With changes, a two-button dialog is shown; choosing the second button
            // returns and keeps the user here, and the first navigates back.
            this.WhenAnyObservable(vc => vc.ViewModel.CancelCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async hasChanges =>
                {
                    if (hasChanges)
                    {
                        var dialog = await this.Activity.ShowModalAlertViewAsync("Cancel Changes",
                            "Are you sure you want to undo all the changes made to this invoice?",
                            Strings.Common_No,
                            Strings.Common_Yes);

                        if (dialog == EightBot.BigBang.Droid.Enums.SelectedModalAlertViewButton.Button2)
                        {
                            return;
                        }
                    }

                    ViewModel.NavigateBackCommand.Execute(null);
                })
                .DisposeWith(ControlBindings.Value);

            // When an estimate list is on the stack, navigation returns to it regardless of depth.
            // Otherwise exactly PagePopCount fragments are popped through MainActivity.
            this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    if (FragmentManager.Fragments.Any(x => x is EstimateList))
                    {
                        Activity.PopToLastInstanceOf<EstimateList>();
                    }
                    else
                    {
                        ((MainActivity)Activity).PopFragments(ViewModel.PagePopCount);
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // Each non-null PDF payload overwrites the same cache file. The write runs off the UI
            // thread, and the WebView calls resume on the UI thread after the await.
            this.WhenAnyValue(vc => vc.ViewModel.PdfContent)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async content =>
                {
                    string path = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, "NewInvoiceReport.pdf");

                    await Task.Run(() =>
                    {
                        System.IO.File.WriteAllBytes(path, content);
                    });

                    // The path never changes between refreshes, so the WebView cache is cleared to
                    // force the viewer to read the new bytes instead of a cached copy.
                    _invoicePdfPreview.ClearCache(true);
                    
                    _invoicePdfPreview.LoadUrl("file:///android_asset/PdfJs/web/viewer.html?file=file://" + path);
                })
                .DisposeWith(ControlBindings.Value);

            // Both ids decide which amounts may be edited. With InvoiceId 0, QuoteId 0 and no
            // site, both fields are enabled. With InvoiceId 0 and QuoteId 5, the total is locked
            // and the discount stays editable. With InvoiceId 12, both are locked. Locked fields
            // are recolored gray.
            this.WhenAnyValue(vc => vc.ViewModel.InvoiceId, vc => vc.ViewModel.QuoteId)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    var calcEnabled = args.Item1 <= 0;
                    var isQuote = args.Item2 > 0;
                    var isInvoice = calcEnabled && !isQuote && !ViewModel.HasSite;

                    _invoiceTotalPrice.Enabled = isInvoice;
                    if(!isInvoice)
                    {
                        _invoiceTotalPrice.SetTextColor(Colors.DarkGray.ToNative());
                        _invoiceTotalPrice.SetBackgroundColor(Colors.LightMidGray.ToNative());
                    }

                    _invoiceDiscount.Enabled = calcEnabled;
                    if(!calcEnabled)
                    {
                        _invoiceDiscount.SetTextColor(Colors.DarkGray.ToNative());
                        _invoiceDiscount.SetBackgroundColor(Colors.LightMidGray.ToNative());
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // The preview is regenerated only when a field loses focus and the view model reports
            // edited values, so typing alone does not rebuild the PDF on each keystroke.
            _invoiceNumber.Events().FocusChange
                .Where(args => ViewModel.EditValuesChanged && !args.HasFocus)
                .Subscribe(_ => ViewModel.RefreshPdfCommand.Execute(null))
                .DisposeWith(ControlBindings.Value);

            _invoiceDiscount.Events().FocusChange
                .Where(args => ViewModel.EditValuesChanged && !args.HasFocus)
                .Subscribe(_ => ViewModel.RefreshPdfCommand.Execute(null))
                .DisposeWith(ControlBindings.Value);

            // Runs on both gaining and losing focus. The text is parsed with the current culture,
            // so "12.5" sets InvoiceSubtotalPrice to 12.5, while empty or unparsable text clears
            // it to null.
            _invoiceTotalPrice.Events().FocusChange
                .Subscribe(args =>
                {
                    if (double.TryParse(_invoiceTotalPrice.Text, out var result))
                    {
                        ViewModel.InvoiceSubtotalPrice = result;
                    }
                    else
                    {
                        ViewModel.InvoiceSubtotalPrice = null;
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // The progress bar stays visible while either loading or saving is in progress, and
            // hides only when both are false.
            this.WhenAnyValue(vc => vc.ViewModel.IsLoading, vc => vc.ViewModel.IsSaving, (loading, saving) => loading || saving)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);
        }
        
    }
}
