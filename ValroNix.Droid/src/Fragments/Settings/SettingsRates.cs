/*
 * Fragment that shows and edits account rate, tax and numbering settings through a ManageRates
 * view model it creates itself. OnResume turns on the up arrow and the options menu, then runs
 * LoadCommand. Menu items either save through SaveCommand or leave by popping the back stack.
 * SetupUserInterface must fill the control fields before BindControls uses them. BindControls ties
 * each control to the view model's Account and state flags, and puts every subscription into
 * ControlBindings.Value so they are disposed together.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Settings;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using FloatLabeledEditText = EightBot.Droid.FloatLabeledEditText;

namespace ValroNix.Droid.Fragments.Settings
{
    public class SettingsRates : SupportFragmentBase<ManageRates>
    {
        public SettingsRates() : base()
        {
            // Each fragment instance gets its own view model, so its state stays with this
            // instance across resumes.
            ViewModel = new ManageRates();
        }

        public override void OnResume() {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
            // This runs on every resume, not only the first, so the settings load again each time
            // the fragment comes back into view.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu is inflated with the Activity's MenuInflater rather than the inflater
            // passed in.
            Activity.MenuInflater.Inflate(Resource.Menu.JobMenu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the save, Home and cancel ids do anything here. Every item still goes on to the
            // base handler, which supplies the return value.
            switch (item.ItemId)
            {
                case Resource.Id.save:
                    ViewModel.SaveCommand.Execute(null);
                    break;

                // Home is the action bar up arrow enabled in OnResume. Like cancel, it leaves
                // without running SaveCommand.
                case Android.Resource.Id.Home:
                case Resource.Id.cancel:
                    FragmentManager.PopBackStack();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null parent means the layout's root parameters are not resolved
            // against the container. The view returned is this one; the base call's result is not
            // used.
            var view = inflater.Inflate(Resource.Layout.Settings_Rates, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        /// <summary>
        /// These control fields are set in SetupUserInterface and stay null until it runs.
        /// </summary>
        private FloatLabeledEditText.FloatLabeledEditText _laborRate;
        private FloatLabeledEditText.FloatLabeledEditText _pmRate;
        private FloatLabeledEditText.FloatLabeledEditText _laborTaxRate;
        private FloatLabeledEditText.FloatLabeledEditText _taxRate;
        private FloatLabeledEditText.FloatLabeledEditText _paintLaborRate;
        private FloatLabeledEditText.FloatLabeledEditText _daysUntilLateInvoice;
        private FloatLabeledEditText.FloatLabeledEditText _invoiceStartingNumber;
        private FloatLabeledEditText.FloatLabeledEditText _quoteStartingNumber;

        private Spinner _matrix;
        private CheckBox _taxLabor;
        private ProgressBar _loading;
        private RelativeLayout _mainBackgroundLayout;
        private LinearLayout _accountingContainer;

        /// <summary>
        /// FindViewById returns null for an id missing from the layout, and BindControls would then
        /// fail when it uses that field.
        /// </summary>
        protected override void SetupUserInterface(View view)
        {
            _matrix = view.FindViewById<Spinner>(Resource.Id.matrix_spinner);

            _laborRate = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.rate_labor_Input);
            _paintLaborRate = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.rate_paint_Input);
            _pmRate = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.rate_pm_Input);
            _taxRate = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.rate_tax_Input);
            _laborTaxRate = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.rate_labor_tax_Input);

            _taxLabor = view.FindViewById<CheckBox>(Resource.Id.settings_tax_labor);
            _loading = view.FindViewById<ProgressBar>(Resource.Id.loadingIndicator);
            _daysUntilLateInvoice = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.settings_manageAccount_daysUntilLateInvoice);
            _quoteStartingNumber = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.settings_manageAccount_quoteStartingNumber);
            _invoiceStartingNumber = view.FindViewById<FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.settings_manageAccount_invoiceStartingNumber);

            // This container is the one shown or hidden according to AccountingAccess.
            _accountingContainer = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_rate_labor_tax);
            _mainBackgroundLayout = view.FindViewById<RelativeLayout>(Resource.Id.rate_relative_layout);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            // These are two-way bindings: typing updates the Account field, and changes to the
            // Account field update the text.
            this.Bind(ViewModel, vm => vm.Account.LaborRateField, c => c._laborRate.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Account.PaintLaborRateField, c => c._paintLaborRate.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Account.PMRateField, c => c._pmRate.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Account.TaxRateField, c => c._taxRate.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Account.TaxRateLaborField, c => c._laborTaxRate.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Account.DaysUntilLateInvoiceField, c => c._daysUntilLateInvoice.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Account.InvoiceNumberSeedField, c => c._invoiceStartingNumber.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Account.QuoteNumberSeedField, c => c._quoteStartingNumber.Text).DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Account.TaxLabor, c => c._taxLabor.Checked).DisposeWith(ControlBindings.Value);
            // The labor tax input shows only when TaxLabor is exactly true. Any other value sets
            // it to Gone, which also frees its space in the layout.
            this.OneWayBind(ViewModel, vm => vm.Account.TaxLabor, c => c._laborTaxRate.Visibility, x => (x == true) ? ViewStates.Visible : ViewStates.Gone).DisposeWith(ControlBindings.Value);

            // This fills the spinner from RateMatriciesForDisplay. Choosing an item copies its id
            // and name into the Account. The predicate matches the item whose RateMatrixId equals
            // the Account's, and it guards against a null item, view model or account while the
            // data is still loading. The last lambda supplies each item's display text.
            _matrix.Bind(ViewModel.RateMatriciesForDisplay,
            (RateMatrix item) =>
            {
                ViewModel.Account.RateMatrixId = item.RateMatrixId;
                ViewModel.Account.RateMatrixField = item.Name;
            },
            x => x != null && ViewModel != null && ViewModel.Account != null && x.RateMatrixId.Equals(ViewModel.Account.RateMatrixId),
            x => x.Name).DisposeWith(ControlBindings.Value);

            // Tapping the empty background closes the soft keyboard.
            _mainBackgroundLayout.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    this.DismissKeyboard();
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.AccountingAccess)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(access =>
                {
                    _accountingContainer.Visibility = access ? ViewStates.Visible : ViewStates.Gone;
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.CanChangeStartingInvoiceNumber)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(canChange =>
                {
                    _invoiceStartingNumber.Enabled = canChange;
                    // Invisible, unlike Gone, keeps the field's space in the layout, so the
                    // controls around it do not move when the permission changes.
                    _invoiceStartingNumber.Visibility = canChange ? ViewStates.Visible : ViewStates.Invisible;
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.CanChangeStartingQuoteNumber)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(canChange =>
                {
                    _quoteStartingNumber.Enabled = canChange;
                    _quoteStartingNumber.Visibility = canChange ? ViewStates.Visible : ViewStates.Invisible;
                }).DisposeWith(ControlBindings.Value);

            // The filter skips a negative index and an empty list, so SetSelection is only given
            // an index when there are items. For example, an index of 2 with three matrices
            // selects the third entry.
            this.WhenAnyValue(x => x.ViewModel.SelectedRateMatrixIdIndexInRateMatriciesForDisplay)
                .Where(selectedRateMatrixIdIndex => selectedRateMatrixIdIndex >= 0 && ViewModel.RateMatriciesForDisplay.Count > 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(selectedRateMatrixIdIndex =>
                {
                    _matrix.SetSelection(selectedRateMatrixIdIndex);
                }).DisposeWith(ControlBindings.Value);

            // WhenAnyObservable listens to the command's results and switches to a new command if
            // the ViewModel property changes. Unlike the value watchers above, this one has no
            // ObserveOn.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .Subscribe(_ => {
                    FragmentManager.PopBackStack();
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.SaveCommand)
                .Subscribe(_ => {
                    // The toast appears for every result SaveCommand emits, whatever that result
                    // holds.
                    Toast.MakeText(Activity, Strings.SavedSuccessfully, ToastLength.Long).Show();
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // The keyboard is closed on every IsLoading change, both when loading starts
                    // and when it ends.
                    this.DismissKeyboard();
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
