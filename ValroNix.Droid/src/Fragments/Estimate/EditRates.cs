/*
 * Shows and edits an estimate's labor, paint, PM and tax rates, its labor-tax flag and its rate
 * matrix on Android, backed by a ReactiveUI view model. OnCreateView starts the view model's load
 * command and inflates the layout. SetupUserInterface then looks up the controls, and BindControls
 * wires them to the view model with two-way bindings and reactive subscriptions. The bindings use
 * the control fields that SetupUserInterface assigns, so those fields must be set before
 * BindControls runs. The view model's IsSaving flag drives the save menu item: each change
 * invalidates the options menu, and OnPrepareOptionsMenu recomputes whether the item is enabled.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using EightBot.Droid.FloatLabeledEditText;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using EditRatesViewModel = ValroNix.MobileCore.ViewModels.Estimates.EditRates;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class EditRates : SupportFragmentBase<EditRatesViewModel>
    {
        /// <summary>
        /// Becomes true on the first spinner touch and never resets, so the matrix warning appears
        /// at most once per fragment instance.
        /// </summary>
        bool rateMatrixWarningShown = false;

        EditText laborRate;
        EditText paintRate;
        EditText pmRate;
        EditText laborTaxRate;
        EditText taxRate;
        Spinner matrix;
        CheckBox taxLabor;
        ProgressBar loading;
        RelativeLayout mainBackgroundLayout;

        /// <summary>
        /// Creates the view model for the given estimate id, which LoadCommand later uses to fetch
        /// the estimate.
        /// </summary>
        public EditRates(int estimateId)
        {
            this.ViewModel = new EditRatesViewModel(estimateId);
        }

        /// <summary>
        /// Leaves ViewModel unassigned, since Android needs a public parameterless constructor to
        /// re-create fragments.
        /// </summary>
        public EditRates()
        {
        }

        public override void OnResume()
        {
            base.OnResume();

            this.Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Setting HasOptionsMenu is what makes Android call OnCreateOptionsMenu and
            // OnPrepareOptionsMenu for this fragment.
            this.HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates the save menu with the activity's inflater rather than the one passed in.
            this.Activity.MenuInflater.Inflate(Resource.Menu.save, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            var saveMenuItem = menu.FindItem(Resource.Id.mainSaveBarButtonId);
            // FindItem returns null when the inflated menu has no save item, so the guard avoids a
            // null dereference.
            if (saveMenuItem != null)
            {
                // While a save is running the item is disabled and dimmed, so a second save can't
                // be started from the menu.
                saveMenuItem.SetEnabledWithAlpha(!this.ViewModel.IsSaving);
            }
            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The Up arrow and Cancel both leave the screen without saving.
                case Android.Resource.Id.Home:
                case Resource.Id.mainCancelBarButtonId:
                    this.FragmentManager.PopBackStack();
                    break;

                case Resource.Id.mainSaveBarButtonId:
                    // The success toast for this save comes from the SaveCommand subscription in
                    // BindControls.
                    this.ViewModel.SaveCommand.Execute(null);
                    break;
            }

            // Every selection still goes to the base class, and its return value is passed on.
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Execute the LoadCommand, which will load the estimate that we are trying to edit
            this.ViewModel.LoadCommand.Execute(null);

            // Loading starts before the layout exists, so the IsLoading subscription in
            // BindControls is what later shows the spinner.
            return inflater.Inflate(ValroNix.Droid.Resource.Layout.EditRates, null);
        }

        protected override void SetupUserInterface(View view)
        {
            // Find our controls
            this.matrix = view.FindViewById<Spinner>(Resource.Id.Rates_matrix);
            // Attaches the one-time warning handler, which detaches itself on first use.
            this.matrix.Touch += matrix_Touch;
            // The rate fields are looked up as FloatLabeledEditText but stored as plain EditText,
            // since only Text and Enabled are used.
            this.laborRate = view.FindViewById<FloatLabeledEditText>(Resource.Id.Rates_laborRate);
            this.paintRate = view.FindViewById<FloatLabeledEditText>(Resource.Id.Rates_paintRate);
            this.pmRate = view.FindViewById<FloatLabeledEditText>(Resource.Id.Rates_pmRate);
            this.taxRate = view.FindViewById<FloatLabeledEditText>(Resource.Id.Rates_taxRate);
            this.laborTaxRate = view.FindViewById<FloatLabeledEditText>(Resource.Id.Rates_laborTaxRate);
            this.taxLabor = view.FindViewById<CheckBox>(Resource.Id.Rates_taxLabor);
            this.loading = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            this.mainBackgroundLayout = view.FindViewById<RelativeLayout>(Resource.Id.Rates_mainBackgroundLayout);
        }

        async void matrix_Touch(object sender, View.TouchEventArgs e)
        {
            if (!rateMatrixWarningShown)
            {
                // Remove the touch event, so the user can modify the spinner's value while the
                // alert dialog is displayed
                this.matrix.Touch -= matrix_Touch;

                // The flag is set before awaiting the dialog, so the warning is marked as shown
                // even while the dialog is still open.
                rateMatrixWarningShown = true;
                // The dialog's result is ignored; it only informs the user and doesn't stop the
                // matrix change.
                await EightBot.BigBang.Droid.Views.ModalAlertDialog.ShowModalAlertViewAsync(
                    this.Activity,
                    "Warning",
                    "When you select a new matrix, all of your severity and size selections for this vehicle will be deleted.  Please make sure to go back through your panels and update the RENTAREL severity, size, and add-on selections after your matrix change.",
                    MobileCore.Values.Strings.Common_Ok);
            }
        }

        protected override void BindControls()
        {
            // 
            // Bindings
            // 
            this.OneWayBind(
                ViewModel,
                vm => vm.Title,
                c => c.Activity.ActionBar.Title)
                .DisposeWith(this.ControlBindings);

            // Two-way binding: typing updates the estimate's field, and loading the estimate fills
            // the text box.
            this.Bind(
                ViewModel,
                vm => vm.Estimate.LaborRateField,
                c => c.laborRate.Text)
                .DisposeWith(this.ControlBindings);

            this.Bind(
                ViewModel,
                vm => vm.Estimate.PaintLaborRateField,
                c => c.paintRate.Text)
                .DisposeWith(this.ControlBindings);

            this.Bind(
                ViewModel,
                vm => vm.Estimate.PMRateField,
                c => c.pmRate.Text)
                .DisposeWith(this.ControlBindings);

            this.Bind(
                ViewModel,
                vm => vm.Estimate.TaxRateField,
                c => c.taxRate.Text)
                .DisposeWith(this.ControlBindings);

            this.Bind(
                ViewModel,
                vm => vm.Estimate.TaxRateLaborField,
                c => c.laborTaxRate.Text)
                .DisposeWith(this.ControlBindings);

            // The checkbox state and the estimate's TaxLabor flag stay in sync in both directions.
            this.Bind(
                ViewModel,
                vm => vm.Estimate.TaxLabor,
                c => c.taxLabor.Checked)
                .DisposeWith(this.ControlBindings);

            // Create a binding between our Spinner (Android control) and our ReactiveList (from our ViewModel), so that when the ReactiveList is updated, we also update the list that is viewable in our Android Spinner
            this.matrix.Bind(
                ViewModel.RateMatriciesForDisplay,
                item =>
                {
                    // When a spinner item is picked, both the matrix id and its display name are
                    // copied onto the estimate.
                    this.ViewModel.Estimate.RateMatrixId = item.RateMatrixId;
                    this.ViewModel.Estimate.RateMatrixField = item.Name;
                },
                (x) =>
                {
                    // Returns false until the estimate has loaded, so no item counts as selected
                    // before then.
                    if (x == null || this.ViewModel == null || this.ViewModel.Estimate == null)
                        return false;

                    // An item is the current choice when its id equals the estimate's; for
                    // example, estimate RateMatrixId 7 matches the list entry whose RateMatrixId
                    // is 7.
                    return x.RateMatrixId.Equals(this.ViewModel.Estimate.RateMatrixId);
                },
                x => x.Name)
                .DisposeWith(this.ControlBindings);

            // Hide the keyboard when the background layout is clicked
            mainBackgroundLayout
                .Events()
                .Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                        {
                            // Clears the soft keyboard when the user taps outside the input
                            // fields.
                            Utilities.DismissKeyboard(this);
                        })
                .DisposeWith(this.ControlBindings);

            // 
            // Subscriptions to ViewModel
            // 
            this.WhenAnyValue(x => x.ViewModel.SelectedRateMatrixIdIndexInRateMatriciesForDisplay)
                .Where(selectedRateMatrixIdIndex => selectedRateMatrixIdIndex >= 0 && this.ViewModel.RateMatriciesForDisplay.Count > 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(selectedRateMatrixIdIndex =>
                {
                    // The filter drops -1 (no match) and updates while the list is empty; for
                    // example, index 2 with five matrices selects the third entry.
                    this.matrix.SetSelection(selectedRateMatrixIdIndex);
                })
                .DisposeWith(this.ControlBindings);

            // When this fragment should be left, pop it off the back stack
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .Subscribe(_ =>
                    {
                        // NavigateBackCommand emits when the view model wants to leave, and
                        // popping the back stack closes this screen.
                        this.FragmentManager.PopBackStack();
                    })
                .DisposeWith(this.ControlBindings);

            // Show a confirmation when the Save command is complete
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand)
                .Subscribe(_ =>
                    {
                        // WhenAnyObservable emits each SaveCommand result, so a toast appears
                        // after every completed save.
                        Toast.MakeText(this.Activity, MobileCore.Values.Strings.SavedSuccessfully, ToastLength.Long).Show();
                    })
                .DisposeWith(this.ControlBindings);
                    
            this.WhenAnyValue(x => x.ViewModel.IsSaving)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isSaving =>
                    {
                        // Invalidating the menu makes Android call OnPrepareOptionsMenu again,
                        // which re-reads IsSaving for the save button.
                        this.Activity.InvalidateOptionsMenu();
                    })
                .DisposeWith(this.ControlBindings);
                       
            // Determine when the ActivityIndicator should be animating, and when it should be hidden
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe((bool isLoading) =>
                    {
                        // The keyboard is dismissed on every IsLoading change, both when loading
                        // starts and when it ends.
                        Utilities.DismissKeyboard(this);
                        this.loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                    })
                .DisposeWith(this.ControlBindings);

            this.WhenAnyValue(vm => vm.ViewModel.IsLoading, vm => vm.ViewModel.InputFieldsEnabled)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(arg =>
                    {
                        bool isLoading = arg.Item1;
                        bool inputFieldsEnabled = arg.Item2;

                        // Fields are editable only when not loading and the view model allows
                        // input; for example, loading true with InputFieldsEnabled true still
                        // gives false.
                        bool inputsEnabled = !isLoading && inputFieldsEnabled;

                        this.laborRate.Enabled = inputsEnabled;
                        this.paintRate.Enabled = inputsEnabled;
                        this.pmRate.Enabled = inputsEnabled;
                        this.taxRate.Enabled = inputsEnabled;
                        this.taxLabor.Enabled = inputsEnabled;
                        // The matrix spinner isn't included here, so it stays enabled during
                        // loading.
                        this.laborTaxRate.Enabled = inputsEnabled;
                    })
                .DisposeWith(this.ControlBindings);
        }
    }
}
