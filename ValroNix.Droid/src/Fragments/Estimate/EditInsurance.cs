/*
 * Android screen for editing an estimate's insurance details, backed by the shared EditInsurance
 * view model. OnCreateView starts the view model's load and inflates the layout,
 * SetupUserInterface caches the controls, and BindControls wires view model state to them. The
 * per-field bindings are deferred until the view model first exposes a non-null Insurance, at
 * which point BindInsurance binds every field. Saving is triggered from the action bar, and the
 * fragment pops itself off the back stack on Home or when NavigateBackCommand fires. Control
 * lookups and subscriptions are collected in ControlReferences and ControlBindings.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EightBot.Droid.FloatLabeledEditText;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Extensions;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Estimates;
using System.Reactive.Linq;
using EightBot.BigBang.Droid.Views;
using Android.Support.V4.App;
using Android.Graphics;

namespace ValroNix.Droid.Fragments.Estimate
{
    public class EditInsurance : SupportFragmentBase<MobileCore.ViewModels.Estimates.EditInsurance>
    {
        private EditText _insuranceCompany;
        private EditText _claimNumber;
        private EditText _dateOfLoss;
        private EditText _deductable;
        private EditText _prePaidAmount;
        private EditText _policyNumber;
        private EditText _insuranceAgent;
        private Spinner _typeOfLoss;
        private ProgressBar _loading;
        private RelativeLayout _mainLayout;
        private Button _saveButton;
        private Button _moreButton;
        private LinearLayout _moreFieldsGroup;

        /// <summary>
        /// Creates the view model for the given estimate; LoadCommand later fetches its data.
        /// </summary>
        public EditInsurance(int estimateId)
        {
            ViewModel = new MobileCore.ViewModels.Estimates.EditInsurance(estimateId);
        }

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor; this one assigns
        /// no ViewModel.
        /// </summary>
        public EditInsurance() { }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Setting HasOptionsMenu here makes the activity request this fragment's menu, which
            // supplies the Save item.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates through the activity's MenuInflater rather than the inflater passed in.
            Activity.MenuInflater.Inflate(Resource.Menu.RightSaveOnlyMenu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home and Save are handled here, but every item still falls through to the base
            // handler, whose result is returned.
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    FragmentManager.PopBackStack();
                    break;
                case Resource.Id.Save:
                    ViewModel.SaveCommand.Execute(null);
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Loading starts before the layout exists; the Insurance subscription in BindControls
            // waits for a non-null value, so data arriving before or after binding is picked up.
            ViewModel.LoadCommand.Execute(null);

            return inflater.Inflate(Resource.Layout.EditInsurance, null);
        }

        protected override void SetupUserInterface(View view)
        {
            // Float-labeled fields are looked up by their concrete type but stored as EditText;
            // DisposeWith registers each reference in ControlReferences.
            _insuranceCompany = view.FindViewById<FloatLabeledEditText>(Resource.Id.EditInsurance_InsuranceCompany).DisposeWith(ControlReferences.Value);
            _claimNumber = view.FindViewById<FloatLabeledEditText>(Resource.Id.EditInsurance_ClaimNumber).DisposeWith(ControlReferences.Value);
            _dateOfLoss = view.FindViewById<EditText>(Resource.Id.EditInsurance_DateOfLoss).DisposeWith(ControlReferences.Value);
            _deductable = view.FindViewById<FloatLabeledEditText>(Resource.Id.EditInsurance_Deductible).DisposeWith(ControlReferences.Value);
            _prePaidAmount = view.FindViewById<FloatLabeledEditText>(Resource.Id.EditInsurance_InsurancePrePaid).DisposeWith(ControlReferences.Value);
            _policyNumber = view.FindViewById<FloatLabeledEditText>(Resource.Id.EditInsurance_PolicyNumber).DisposeWith(ControlReferences.Value);
            _insuranceAgent = view.FindViewById<FloatLabeledEditText>(Resource.Id.EditInsurance_InsuranceAgent).DisposeWith(ControlReferences.Value);
            _typeOfLoss = view.FindViewById<Spinner>(Resource.Id.EditInsurance_TypeOfLoss).DisposeWith(ControlReferences.Value);
            _loading = view.FindViewById<ProgressBar>(Resource.Id.Loading).DisposeWith(ControlReferences.Value);
            _mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.EditInsurance_MainLayout).DisposeWith(ControlReferences.Value);
            _saveButton = view.FindViewById<Button>(Resource.Id.Save).DisposeWith(ControlReferences.Value);
            // The More button and the extra fields group are not added to ControlReferences.
            _moreButton = view.FindViewById<Button>(Resource.Id.EditInsurance_More);
            _moreButton.Text = Strings.CreateNewAccount_AdditionalInformation;
            _moreButton.Visibility = ViewStates.Visible;
            _moreFieldsGroup = view.FindViewById<LinearLayout>(Resource.Id.EditInsurance_MoreFieldsGroup);
            // The extra fields stay hidden until RevealAdditionalFields executes.
            _moreFieldsGroup.Visibility = ViewStates.Gone;
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.RevealAdditionalFields, c => c._moreButton).DisposeWith(ControlBindings.Value);

            // Take(1) makes BindInsurance run only for the first non-null Insurance, so field
            // bindings are never added twice.
            this.WhenAnyValue(x => x.ViewModel.Insurance)
                .Where(insurance => insurance != null)
                .Take(1)
                .Subscribe(BindInsurance)
                .DisposeWith(ControlBindings.Value);

            // Reveal is one-way: once the command runs, the button is hidden and the extra fields
            // are shown, and nothing here reverses that.
            this.WhenAnyObservable(x => x.ViewModel.RevealAdditionalFields)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    _moreButton.Visibility = ViewStates.Gone;
                    _moreFieldsGroup.Visibility = ViewStates.Visible;
                })
                .DisposeWith(ControlBindings.Value);

            // Tapping the background layout dismisses the soft keyboard.
            _mainLayout.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => Utilities.DismissKeyboard(this))
                .DisposeWith(ControlBindings.Value);

            // Any execution of NavigateBackCommand pops this fragment, so the view model decides
            // when to leave, for example after saving.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .Subscribe(_ => FragmentManager.PopBackStack())
                .DisposeWith(ControlBindings.Value);

            // The keyboard is dismissed on every IsLoading change, both when loading starts and
            // when it ends.
            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
					Utilities.DismissKeyboard(this);
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);
        }

        private void BindInsurance(Insurance insurance)
        {
            // Spinner items come from DisplayTypeOfLoss, and a selection is written to
            // SelectedTypeOfLoss. Items are matched by Name and displayed by Name, the binding
            // re-reads when SelectedTypeOfLossId changes, and "Type of Loss" is passed as the
            // prompt.
            _typeOfLoss.Bind(ViewModel.DisplayTypeOfLoss, x => ViewModel.Insurance.SelectedTypeOfLoss = x, x => string.Equals(x.Name, ViewModel.Insurance?.SelectedTypeOfLoss?.Name), x => x.Name, this.WhenAnyValue(x => x.ViewModel.Insurance.SelectedTypeOfLossId), "Type of Loss")
                    .DisposeWith(ControlBindings.Value);

            // The date text is bound to the string form DateOfLossField; the picker below sets
            // both that string and the DateOfLoss value.
            this.Bind(ViewModel,
                    vm => vm.Insurance.DateOfLossField,
                    vc => vc._dateOfLoss.Text,
                    null)
            .DisposeWith(ControlBindings.Value);

            // Gaining focus opens a modal date picker instead of relying on typing.
            _dateOfLoss.Events().FocusChange
                .Where(args => args.HasFocus)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async s =>
                {
                    var activity = this.Activity;

                    // The picker is seeded with the stored DateOfLoss, or the current time when
                    // none is set.
                    var currentDate = (ViewModel.Insurance.DateOfLoss ?? DateTimeOffset.Now).DateTime;
                    var date = await ModalDatePickerDialog.ShowModalDatePickerDialogAsync(activity, currentDate, "Date of Loss");

                    // A cancelled picker yields null, which clears both the text and DateOfLoss. A
                    // chosen date is written in M/d/yyyy form, without leading zeros on month or
                    // day.
                    ViewModel.Insurance.DateOfLossField = date.HasValue ? date.Value.ToString("M/d/yyyy") : string.Empty;
                    ViewModel.Insurance.DateOfLoss = date;
                })
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel,
                    vm => vm.Insurance.InsuranceCompany,
                    vc => vc._insuranceCompany.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel,
                vm => vm.Insurance.ClaimNumber,
                vc => vc._claimNumber.Text)
                .DisposeWith(ControlBindings.Value);

            // Deductible and prepaid amounts bind to the string Field properties, leaving
            // conversion to the view model.
            this.Bind(ViewModel,
                vm => vm.Insurance.DeductableField,
                vc => vc._deductable.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel,
                vm => vm.Insurance.InsurancePrePaidField,
                vc => vc._prePaidAmount.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel,
                vm => vm.Insurance.InsuranceAgent,
                vc => vc._insuranceAgent.Text)
                .DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel,
                vm => vm.Insurance.PolicyNumber,
                vc => vc._policyNumber.Text)
                .DisposeWith(ControlBindings.Value);
        }
    }
}
