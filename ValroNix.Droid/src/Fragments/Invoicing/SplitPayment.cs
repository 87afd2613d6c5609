/*
 * Provides an Android screen for recording a partial payment against one invoice, backed by a
 * SplitPayment view model. The invoice id goes both into the view model and into the fragment's
 * argument bundle, so a fragment rebuilt through the parameterless constructor can recreate its
 * view model in OnCreateView. OnStart runs the load command. The save menu item and the
 * confirmation in the empty-note alert both run the save command. SetupUserInterface must fill the
 * view fields before BindControls uses them, and every binding and subscription is disposed
 * through ControlBindings.Value.
 */
using System;
using System.Reactive.Linq;
using ValroNix.Droid.AdapterViews.Estimates;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Enums;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ReactiveUI;
using Splat;
using ValroNix.Droid.AdapterViews.Appointments;

namespace ValroNix.Droid.Fragments.Invoicing
{
    public class SplitPayment : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Invoicing.SplitPayment>
    {
        TextView invoiceNumber;
        FloatLabeledEditText paymentAmount;
        FloatLabeledEditText paymentDate;
        TextView openingBalanceAmount;
        TextView remainingBalanceAmount;
        TextView paymentNotes;
        ProgressBar loading;
        ListView paymentNotesHistory;

        public SplitPayment(int invoiceId)
        {
            // The view model is built eagerly here. The id is also stored under "invoiceId", the
            // same key OnCreateView reads back when ViewModel is missing.
            ViewModel = new ValroNix.MobileCore.ViewModels.Invoicing.SplitPayment(invoiceId);
            var args = new Bundle();
            args.PutInt("invoiceId", invoiceId);
            Arguments = args;
        }

        /// <summary>
        /// A parameterless constructor leaves ViewModel unset; it is created from the fragment
        /// arguments when the view is created.
        /// </summary>
        public SplitPayment() { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var layout = inflater.Inflate(Resource.Layout.fragment_split_payment, null);
            // A view model is created only when none exists, so the one from the id constructor is
            // kept. Without arguments or the key, ViewModel stays null.
            if (ViewModel == null && Arguments != null && Arguments.ContainsKey("invoiceId"))
                ViewModel = new ValroNix.MobileCore.ViewModels.Invoicing.SplitPayment(Arguments.GetInt("invoiceId"));
            // The layout inflated above, not the base call's result, is what this method returns.
            base.OnCreateView(inflater, container, savedInstanceState);
            return layout;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Because loading runs on every start, returning to this fragment reloads the invoice
            // data.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // The options menu is requested on each resume, and OnCreateOptionsMenu then adds the
            // save item.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.menu_save, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_save:
                    ViewModel.SaveCommand.Execute(null);
                    // Returning true marks the save item as handled, while any other item falls
                    // through to the base handling.
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            invoiceNumber = view.FindViewById<TextView>(Resource.Id.invoice_number);
            paymentAmount = view.FindViewById<FloatLabeledEditText>(Resource.Id.fle_payment_amount);
            paymentDate = view.FindViewById<FloatLabeledEditText>(Resource.Id.fle_payment_date);
            openingBalanceAmount = view.FindViewById<TextView>(Resource.Id.tv_opening_balance_amount);
            remainingBalanceAmount = view.FindViewById<TextView>(Resource.Id.tv_remaining_balance_amount);
            paymentNotes = view.FindViewById<TextView>(Resource.Id.fle_payment_notes);
            paymentNotesHistory = view.FindViewById<ListView>(Resource.Id.list_view_history);
            loading = view.FindViewById<ProgressBar>(Resource.Id.pb_loading);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Invoice.Number, vc => vc.invoiceNumber.Text).DisposeWith(ControlBindings.Value);
            // The amount and notes use two-way bindings. The date is bound one-way because only
            // the picker handler below writes it.
            this.Bind(ViewModel, vm => vm.SplitPaymentAmountField, vc => vc.paymentAmount.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.PaymentDateField, vc => vc.paymentDate.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.InvoiceNote.Value, vc => vc.paymentNotes.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.OpeningBalanceFormatted, c => c.openingBalanceAmount.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.RemainingBalanceFormatted, c => c.remainingBalanceAmount.Text).DisposeWith(ControlBindings.Value);

            // Navigation
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => FragmentManager.PopBackStack()).DisposeWith(ControlBindings.Value);

            // Event
            paymentDate.Events().Click.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async args =>
            {
                // The picker starts at today and allows dates up to 30 days ahead. If the dialog
                // is dismissed without a choice, there is no value and both date fields stay
                // unchanged.
                var selectedDate = await ModalDatePickerDialog.ShowModalDatePickerDialogAsync(Activity, DateTime.Today, "Payment Date", string.Empty, null, DateTime.Today.AddDays(30));

                if (selectedDate.HasValue)
                {
                    // The view model gets both the date and its display text. The text uses
                    // month/day/year without zero-padding, so the ninth day of the third month
                    // shows as "3/9" followed by the year.
                    ViewModel.PaymentDate = selectedDate.Value.Date;
                    ViewModel.PaymentDateField = selectedDate.Value.Date.ToString("M/d/yyyy");
                }
            }).DisposeWith(ControlBindings.Value);

            // Alert
            this.WhenAnyObservable(x => x.ViewModel.DisplayEmptyNoteDialog).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ =>
            {
                // Yes is reported as OK and No as Cancel, and the switch below acts on that
                // mapping.
                var buttonPressed = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Empty Note", "No note has been entered.  Are you sure you want to save?", Strings.Common_Yes, null, Strings.Common_No, Colors.Orange.ToNative());
                switch (buttonPressed)
                {
                    case SelectedModalAlertViewButton.Cancel:
                        // Answering No does not save again; it moves focus to the notes field so a
                        // note can be typed.
                        paymentNotes.RequestFocus();
                        break;
                    case SelectedModalAlertViewButton.OK:
                        // IgnoreNote is set before save runs again, so this second save carries
                        // the user's confirmation to save without a note.
                        ViewModel.IgnoreNote = true;
                        ViewModel.SaveCommand.Execute(null);
                        break;
                }

            }).DisposeWith(ControlBindings.Value);

            // Spinner
            this.WhenAnyValue(vc => vc.ViewModel.IsLoading, vm => vm.ViewModel.IsSaving, (loading, saving) => loading || saving).ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(isLoading =>
            {
                // The spinner shows while either loading or saving is true. Gone frees its layout
                // space when both are false.
                this.loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            }).DisposeWith(ControlBindings.Value);

            // The history list is driven by InvoiceNotes, and each note is rendered as a NoteView
            // row.
            paymentNotesHistory.Bind(new ReactiveListAdapter<Note>(ViewModel.InvoiceNotes, (viewModel, parent) => new NoteView(viewModel, Activity, parent))).DisposeWith(ControlBindings.Value);
        }
    }
}
