/*
 * Drives the Android screen for creating or editing a quote, keeping its widgets in step with a
 * quote view model through ReactiveUI bindings and routing command results to child fragments. The
 * view model is built in a constructor and loaded in OnCreate. SetupUserInterface finds and styles
 * the widgets, and BindControls then wires bindings, button enablement and navigation. Child
 * fragments for contact, estimate, per-vehicle cost and signature selection are held in
 * properties, so that value chains on those properties can copy each child's result back into the
 * view model's quote. Creating invoices goes through a choice between a single invoice and one per
 * vehicle, with a discount prompt for the per-vehicle path.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Quotes;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using EightBot.BigBang.Droid.Enums;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.Droid.Fragments.Contacts;
using ValroNix.Droid.Fragments.Estimate;
using ValroNix.Droid.Fragments.Invoicing;
using ValroNix.Droid.Themes;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Estimates;
using static ValroNix.MobileCore.ViewModels.SignaturePad;
using Splat;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;
using Math = System.Math;

namespace ValroNix.Droid.Fragments.Quotes
{
    public class AddEditQuote : SupportFragmentBase<MobileCore.ViewModels.Quotes.AddEditQuote>
    {
        /// <summary>
        /// Assigned only in OnCreateOptionsMenu, so it is null until the options menu has been
        /// built.
        /// </summary>
        IMenuItem SaveButton;
        TextView ContactHeader;
        EditText Contact;
        Button AddContactButton;
        Button AddEstimateButton;
        ListView EstimateList;
        EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText TotalPrice;
        ProgressBar Loading;
        StateButton EditPerCarButton, PreviewQuoteButton, CreateInvoiceButton, EmailQuoteButton;
        ImageButton AddSignature;

        /// <summary>
        /// Stays unset here; the estimate list gets a fresh adapter instead each time the quote
        /// changes in BindControls.
        /// </summary>
        ReactiveListAdapter<MobileCore.ViewModels.Estimates.Estimate> EstimateListAdapter;
        // Properties, not fields: the bindings below read them through before they are set.
        SingleSelectQuoteContactList ContactList { get; set; }
        EstimateSelectList EstimateSelectList { get; set; }
        EditPerVehicleCost EditPerVehicleCost { get; set; }
        Estimate.EmailEstimateContainer EmailQuoteContainer;
        PreviewQuote PreviewQuote;
        SignaturePad _signaturePad { get; set; }

        /// <summary>
        /// Builds a view model with no quote id. Android uses this public parameterless constructor
        /// when it recreates the fragment.
        /// </summary>
        public AddEditQuote()
        {
            ViewModel = new MobileCore.ViewModels.Quotes.AddEditQuote();
        }

        /// <summary>
        /// Passes the given id, which may be null, straight to the view model's constructor.
        /// </summary>
        public AddEditQuote(int? quoteId)
        {
            ViewModel = new MobileCore.ViewModels.Quotes.AddEditQuote(quoteId);
        }

        /// <summary>
        /// Locks the activity to portrait, inflates the quote layout with no parent, and returns
        /// that inflated view; the base call's own return value is discarded.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Force the Quote creation page to render in Portrait only
            Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;

            var view = inflater.Inflate(Resource.Layout.AddQuoteLayout, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        /// <summary>
        /// Starts loading right after creation, before any view exists, so the bindings set up
        /// later pick up values the load has already produced.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel.LoadCommand.Execute(null);
        }

        /// <summary>
        /// HasOptionsMenu is set here, which makes the framework call OnCreateOptionsMenu after
        /// resume. AdjustNothing stops the keyboard from resizing or panning the layout.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;

            Activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);
        }

        /// <summary>
        /// Inflates the save menu and keeps a handle to its Save item. The null check covers a
        /// missing view model, and in that case Save starts disabled.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            
            Activity.MenuInflater.Inflate(Resource.Menu.QuoteSaveMenu, menu);
            SaveButton = menu.FindItem(Resource.Id.Save);
            // Save starts from the current CanSave value; the CanSave subscription keeps it updated.
            SaveButton.SetEnabledWithAlpha(ViewModel != null && ViewModel.CanSave);
        }

        /// <summary>
        /// Only the Save item is handled here; any other item, such as the home button, goes to the
        /// base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Resource.Id.Save)
            {
                ViewModel.SaveCommand.Execute(null);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Looks up every widget once and assigns per-state style delegates to each StateButton.
        /// The preview and create-invoice buttons get no highlighted style.
        /// </summary>
        protected override void SetupUserInterface(View view)
        {
            ContactHeader = view.FindViewById<TextView>(Resource.Id.ContactHeader);
            Contact = view.FindViewById<EditText>(Resource.Id.Contact);
            // The contact field only displays the bound name; it cannot be focused or tapped, so a
            // contact has to be picked through AddContactButton.
            Contact.FocusableInTouchMode = Contact.Focusable = Contact.Clickable = false;
            AddContactButton = view.FindViewById<Button>(Resource.Id.AddContact);

            AddEstimateButton = view.FindViewById<Button>(Resource.Id.AddEstimateButton);
            EstimateList = view.FindViewById<ListView>(Resource.Id.EstimateList);

            TotalPrice = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.TotalPrice);
            EditPerCarButton = view.FindViewById<StateButton>(Resource.Id.EditPerCarButton);
            EditPerCarButton.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;
            EditPerCarButton.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
            EditPerCarButton.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

            AddSignature = view.FindViewById<ImageButton>(Resource.Id.AddSignature);
            // The touch highlight subscription lives in ControlReferences rather than
            // ControlBindings, so it has its own disposal lifetime.
            AddSignature.AddTouchHighlight(MobileCore.Values.Colors.Orange.ToNative(), MobileCore.Values.Colors.LightGray.ToNative())
                        .DisposeWith(ControlReferences.Value);

            PreviewQuoteButton = view.FindViewById<StateButton>(Resource.Id.PreviewButton);
            PreviewQuoteButton.StylizeButtonNormal = ButtonThemes.StylizeButtonOrangeFill;
            PreviewQuoteButton.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

            CreateInvoiceButton = view.FindViewById<StateButton>(Resource.Id.CreateInvoiceButton);
            CreateInvoiceButton.StylizeButtonNormal = ButtonThemes.StylizeButtonOrangeFill;
            CreateInvoiceButton.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

            EmailQuoteButton = view.FindViewById<StateButton>(Resource.Id.EmailQuoteButton);
            EmailQuoteButton.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;
            EmailQuoteButton.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
            EmailQuoteButton.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;

            Loading = view.FindViewById<ProgressBar>(Resource.Id.LoadingBar);
        }

        /// <summary>
        /// Every subscription is added to ControlBindings so that all of them are disposed
        /// together. Handlers that touch widgets are moved to the main thread first.
        /// </summary>
        protected override void BindControls()
        {
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => Loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);

            // Each non-null quote gets a new adapter over its Estimates collection, with one
            // condensed estimate view per row. Each adapter binding is also added to
            // ControlBindings.
            this
               .WhenAnyValue(vc => vc.ViewModel.Quote)
               .Where(x => x != null)
               .ObserveOn(RxApp.MainThreadScheduler)
               .Subscribe(_ =>
               {
                   EstimateList.Bind(new ReactiveListAdapter<MobileCore.ViewModels.Estimates.Estimate>(ViewModel.Quote.Estimates, (viewModel, parent) =>
                       new EstimateCondensedView(viewModel, Activity, parent)))
                       .DisposeWith(ControlBindings.Value);
               })
               .DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.IsHighLightedEditPerVehicle, c => c.EditPerCarButton.HighlightedState).DisposeWith(ControlBindings.Value);

            // Two-way binding: the read-only contact field shows Quote.Name, and a name set
            // through the view model appears here.
            this.Bind(ViewModel, vm => vm.Quote.Name, vc => vc.Contact.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.TotalPriceFormatted, vc => vc.TotalPrice.Text).DisposeWith(ControlBindings.Value);

            this.BindCommand(ViewModel, vm => vm.SelectContactCommand, c => c.AddContactButton).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.SelectEstimatesCommand, c => c.AddEstimateButton).DisposeWith(ControlBindings.Value);

            this.BindCommand(ViewModel, vm => vm.EditPerCarCommand, c => c.EditPerCarButton).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.AddSignatureCommand, c => c.AddSignature).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.PreviewQuoteCommand, c => c.PreviewQuoteButton).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.CreateInvoiceCommand, c => c.CreateInvoiceButton).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.NavigateToEmailCommand, c => c.EmailQuoteButton).DisposeWith(ControlBindings.Value);

            // All four action buttons start disabled until the combined subscription below first
            // emits.
            EditPerCarButton.Enabled = PreviewQuoteButton.Enabled = EmailQuoteButton.Enabled = CreateInvoiceButton.Enabled = false;

            // Recomputes enablement whenever any of the five inputs changes. Example: with
            // hasValues false and two estimates, only edit-per-car is enabled. With hasValues true
            // and canCreateInvoice false, everything except create-invoice is enabled. A non-null
            // sent date highlights the email button.
            this.WhenAnyValue(vc => vc.ViewModel.QuoteId, vc => vc.ViewModel.Quote.HasMinimumValues,
                        vc => vc.ViewModel.CreateInvoiceEnabled, vc => vc.ViewModel.QuoteEstimateCount,
                        vc => vc.ViewModel.Quote.SentDate, (id, hasValues, canCreateInvoice, estimateCount, sentDate) =>
                        new { id, hasValues, canCreateInvoice, estimateCount, sentDate })
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(x =>
                        {
                            EditPerCarButton.Enabled = x.hasValues || x.estimateCount > 0;
                            EmailQuoteButton.Enabled = x.hasValues;
                            EmailQuoteButton.HighlightedState = x.sentDate != null;
                            PreviewQuoteButton.Enabled = x.hasValues;
                            CreateInvoiceButton.Enabled = x.hasValues && x.canCreateInvoice;
                        })
                        .DisposeWith(ControlBindings.Value);

            // Invisible rather than Gone, so the hidden button still takes up its space in the
            // layout.
            this.WhenAnyValue(x => x.ViewModel.CreateInvoiceVisible)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(isVisible => CreateInvoiceButton.Visibility = isVisible ? ViewStates.Visible : ViewStates.Invisible)
                        .DisposeWith(ControlBindings.Value);

            // Stores the child fragment in ContactList before showing it, so the SelectedContact
            // chain further down starts tracking it. The current contact id and this fragment are
            // passed in.
            this.WhenAnyObservable(vc => vc.ViewModel.SelectContactCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                        {
                            SwitchToFragment(ContactList = new SingleSelectQuoteContactList(ViewModel.Quote.ContactId, this));
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.SelectEstimatesCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                        {
                            // Hands over the ids of the estimates already on the quote, so the
                            // picker starts from the current selection.
                            SwitchToFragment(EstimateSelectList = new EstimateSelectList(ViewModel.Quote.Estimates.Select(e => e.EstimateId).ToList()));
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.EditPerCarCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                        {
                            // Hands the current per-vehicle price and the quote's estimates to the
                            // editor; its result returns through the PerVehicleCost chain below.
                            SwitchToFragment(EditPerVehicleCost = new EditPerVehicleCost(ViewModel.Quote.PerVehiclePrice, ViewModel.Quote.Estimates));
                        })
                        .DisposeWith(ControlBindings.Value);

            // Shows the signature button greyed out until the quote has an id above zero, the same
            // condition the signature handler checks before opening the pad.
            this.WhenAnyValue(x => x.ViewModel.QuoteId)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(id =>
                        {
                            if (id > 0)
                            {
                                AddSignature.SetColorFilter(MobileCore.Values.Colors.Clear.ToNative());
                            }
                            else
                            {
                                AddSignature.SetColorFilter(MobileCore.Values.Colors.LightMidGray.ToNative());
                            }
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.AddSignatureCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                        {
                            // A signature is tied to a saved quote, so null, zero or negative ids
                            // leave the tap with no effect.
                            if (ViewModel != null && ViewModel.QuoteId != null && ViewModel.QuoteId > 0)
                            {
                                _signaturePad = new SignaturePad(ViewModel.QuoteId.Value, SignatureType.Quote);
                                SwitchToFragment(_signaturePad);
                            }
                        })
                        .DisposeWith(ControlBindings.Value);

            // Resolves only after _signaturePad and its view model exist. Each new signature URL
            // is then copied onto the quote, provided a quote is loaded.
            this.WhenAnyValue(x => x._signaturePad.ViewModel.SignatureUrl)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(url =>
                        {
                            if (ViewModel != null && ViewModel.Quote != null)
                            {
                                ViewModel.Quote.SignatureUrl = url;
                            }
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.NavigateToEmailCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                        {
                            // Opens the email screen only for a quote that has an id and at least
                            // one estimate, passing every estimate id together with the quote id.
                            if (ViewModel.QuoteId.HasValue && ViewModel.Quote != null && ViewModel.Quote.Estimates.Any())
                            {
                                var estimateIds = ViewModel.Quote.Estimates.Select(x => x.EstimateId).ToList();
                                SwitchToFragment(EmailQuoteContainer = new Estimate.EmailEstimateContainer(estimateIds, ViewModel.QuoteId.Value, EmailType.Quote));
                            }
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.PreviewQuoteCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                        {
                            // QuoteId is passed as it is and may be null.
                            SwitchToFragment(PreviewQuote = new PreviewQuote(ViewModel.QuoteId));
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                        {
                            // Returns to the previous entry on the fragment back stack.
                            FragmentManager.PopBackStack();
                        })
                        .DisposeWith(ControlBindings.Value);

            // Copies the per-vehicle cost chosen in the child editor into the quote, once
            // EditPerVehicleCost and its view model are set.
            this.WhenAnyValue(x => x.EditPerVehicleCost.ViewModel.PerVehicleCost)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(perVehicleCost => ViewModel.Quote.PerVehiclePrice = perVehicleCost)
                        .DisposeWith(ControlBindings.Value);

            // Assigns the contact picked in the child list to the quote; from there it feeds
            // ContactId and the header text below.
            this.WhenAnyValue(x => x.ContactList.ViewModel.SelectedContact)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(selectedContact =>
                        {
                            ViewModel.Quote.Contact = selectedContact;
                        })
                        .DisposeWith(ControlBindings.Value);

            // Example: a contact id of 12 shows "Contact", while a missing id or one of 0 shows
            // the prompt to select a contact.
            this.WhenAnyValue(vc => vc.ViewModel.Quote.ContactId)
                        .Where(x => ContactHeader != null)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(contactId =>
                        {
                            if (contactId > 0)
                            {
                                ContactHeader.Text = "Contact";
                            }
                            else
                            {
                                ContactHeader.Text = "Select a Contact to Assign to Quote";
                            }
                        })
                        .DisposeWith(ControlBindings.Value);

            // SaveButton is null until the menu is built, so the null-conditional skips early
            // values and OnCreateOptionsMenu applies the current one. Posting to the view runs the
            // update on the next UI loop pass.
            this.WhenAnyValue(x => x.ViewModel.CanSave)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(canSave => View.Post(() => SaveButton?.SetEnabledWithAlpha(canSave)))
                        .DisposeWith(ControlBindings.Value);

            // Observes the SelectedEstimates.Changed property value, so it fires when the chain to
            // the picker's collection resolves to a new observable, not on each item change.
            // Clearing before AddRange leaves the quote holding exactly the picker's selection, in
            // its order.
            this.WhenAnyValue(x => x.EstimateSelectList.ViewModel.SelectedEstimates.Changed)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(selectedContact =>
                        {
                            ViewModel.Quote.Estimates.Clear();
                            ViewModel.Quote.Estimates.AddRange(EstimateSelectList.ViewModel.SelectedEstimates);
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.CreateInvoiceCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(async canCreate =>
                        {
                            // The command's result decides whether to go on; false ends the
                            // handler without any dialog.
                            if (!canCreate)
                            {
                                return;
                            }
                            SelectedModalAlertViewButton button;
                            // With exactly one estimate the choice is skipped and the Negative
                            // branch is taken, which leads straight to the discount prompt.
                            if (ViewModel.Quote.Estimates.Count == 1)
                            {
                                button = SelectedModalAlertViewButton.Negative;
                            }
                            else
                            {
                                button = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Create Invoice",
                                                                "Would you like to create a single invoice or an invoice per vehicle?",
                                                                "Single", "Per Vehicle", "Cancel");
                            }
                            // Positive opens a single new invoice that covers all of the quote's
                            // estimate ids, using 0 as the quote id when there is none. Negative
                            // goes to the per-vehicle discount prompt. Any other button does
                            // nothing.
                            if (button == SelectedModalAlertViewButton.Positive)
                            {
                                var estimateIds = ViewModel.Quote.Estimates.Select(x => x.EstimateId).ToList();
                                SwitchToFragment(new EditNewInvoice(ViewModel.QuoteId ?? 0, true, estimateIds));
                            }

                            else if (button == SelectedModalAlertViewButton.Negative)
                            {
                                await DisplayPerVehicleDiscountAlertDialog();
                            }
                        })
                        .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.NavigateToInvoicesCommand)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Subscribe(_ =>
                           {
                               // Navigates only when the view model reports at least one generated
                               // invoice id.
                               if (ViewModel.GeneratedInvoiceIds.Any())
                               {
                                   SwitchToFragment(new InvoiceList(ViewModel.GeneratedInvoiceIds, InvoiceListType.Writ));
                               }
                           })
                        .DisposeWith(ControlBindings.Value);

            // Shows a fixed message asking the user to change a duplicate invoice number; the
            // handler does nothing else.
            this.WhenAnyObservable(vc => vc.ViewModel.DuplicateInvoiceCommand)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(async _ =>
                      {
                          await ModalAlertDialog.ShowModalAlertViewAsync(this.Context,
                                   Strings.Alert_DuplicateInvoice,
                                   Strings.AlertMessage_DuplicateInvoiceNumberPleaseChangeNumber,
                                   Strings.Common_Ok);
                      })
                      .DisposeWith(ControlBindings.Value);

            // Title and body come from the view model, so the summary text is whatever it built
            // after creating the invoices.
            this.WhenAnyObservable(vc => vc.ViewModel.MultipleInvoicesCreatedCommand)
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(async _ =>
                      {
                          await ModalAlertDialog.ShowModalAlertViewAsync(this.Context,
                                    ViewModel.GeneratedInvoicesResultTitle,
                                    ViewModel.GeneratedInvoicesResult,
                                    Strings.Common_Ok);
                      })
                      .DisposeWith(ControlBindings.Value);
        }


        /// <summary>
        /// Asks for a discount percentage before creating one invoice per estimate, and hands the
        /// entered value to CreateMultipleInvoicesCommand as a fraction.
        /// </summary>
        async System.Threading.Tasks.Task DisplayPerVehicleDiscountAlertDialog()
        {
            using (var dialogBuilder = new Android.App.AlertDialog.Builder(Activity))
            {
                // Converts the dialog's button callbacks into an awaitable result. TrySetResult
                // keeps a second callback from throwing after the first has completed the task.
                var promisedResults = new System.Threading.Tasks.TaskCompletionSource<Tuple<SelectedModalAlertViewButton, string>>();
                // The estimate count appears in both the button label and the message; the message
                // format also receives a blank-line separator as an argument.
                var positiveText = string.Format(Strings.AlertButton_CreateNInvoices, ViewModel.Quote.Estimates.Count);
                dialogBuilder.SetTitle("Discount");
                dialogBuilder.SetMessage(string.Format(Strings.AlertMessage_ValidateDiscountPercent, ViewModel.Quote.Estimates.Count, "\n\n"));
                var inputField = new EditText(Activity);
                // Numeric keyboard that allows a decimal point.
                inputField.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;

                // Prefills the field with the contact's stored fraction as a percentage rounded to
                // one decimal. Example: 0.125 becomes 12.5. If there is no contact or no discount,
                // the field starts empty.
                inputField.Text = (ViewModel.Quote.Contact?.Discount != null) ?
                                  Math.Round((ViewModel.Quote.Contact.Discount.Value * 100), 1).ToString() : string.Empty;

                dialogBuilder.SetView(inputField);

                // Both buttons capture the field's text at the moment of the tap, together with a
                // button value.
                dialogBuilder.SetPositiveButton(positiveText,
                    (sender, e) => promisedResults.TrySetResult(new Tuple<SelectedModalAlertViewButton, string>(SelectedModalAlertViewButton.Positive, inputField.Text)));
                dialogBuilder.SetNegativeButton(Strings.Common_Cancel,
                    (sender, e) => promisedResults.TrySetResult(new Tuple<SelectedModalAlertViewButton, string>(default(SelectedModalAlertViewButton), inputField.Text)));

                using (var dialog = dialogBuilder.Create())
                {
                    // A touch outside the dialog does not dismiss it, so the result comes from one
                    // of the two buttons.
                    dialog.SetCanceledOnTouchOutside(false);
                    // Asks for the soft keyboard to be shown together with the dialog.
                    dialog.Window.SetSoftInputMode(Android.Views.SoftInput.StateVisible);
                    dialog.Show();

                    // needed to force focus on the Edit Text box - it wasn't working without this
                    inputField.Focusable = true;
                    inputField.FocusableInTouchMode = true;
                    inputField.RequestFocus();

                    // The builder and dialog are disposed only after this await returns, because
                    // the using blocks stay open across it.
                    var (res, custData) = await promisedResults.Task;
                    // Only the positive button creates invoices; any other result ends the method
                    // without doing anything.
                    if (res == SelectedModalAlertViewButton.Positive)
                    {
                        if (!string.IsNullOrWhiteSpace(custData))
                        {
                            // Parsed as a percentage and converted to a fraction rounded to four
                            // places. Example: "12.5" gives 0.125. Text that does not parse
                            // creates no invoices. double.TryParse uses the current culture's
                            // number format.
                            if (double.TryParse(custData, out double discount))
                            {
                                ViewModel.CreateMultipleInvoicesCommand.Execute(Math.Round(discount / 100, 4));
                            }
                        }
                        else
                        {
                            // An empty or whitespace-only field means no discount, so the invoices
                            // are created with 0.0.
                            ViewModel.CreateMultipleInvoicesCommand.Execute(0.0);
                        }
                    }
                }
            }
        }

    }
}
