/*
 * Defines an Android screen for viewing and editing one tech's share of commission on an estimate.
 * The constructor that takes arguments builds the view model from the tech, the estimate total,
 * the commission percent not available to assign, and the edit and ownership flags.
 * SetupUserInterface looks up the inflated widgets and BindControls wires them to view model
 * properties and commands. Every binding and subscription is added to ControlBindings.Value for
 * disposal. Navigation back and the failure alert are driven by the view model's command results,
 * not by click handlers.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.Droid.Helpers;
using ReactiveUI;
using EightBot.BigBang.Droid.Enums;
using ValroNix.MobileCore.Values;
using Android.Graphics;
using EightBot.BigBang.Droid.Views;

namespace ValroNix.Droid.Fragments.Commissions
{
    /// <summary>
    /// The fragment has the same name as its view model type, so the view model is always written
    /// with its full MobileCore namespace.
    /// </summary>
    public class CommissionEstimate : SupportFragmentBase<MobileCore.ViewModels.Commissions.CommissionEstimate>
    {
        /// <summary>
        /// These widget fields are assigned in SetupUserInterface. BindControls dereferences each
        /// of them, so every layout id it looks up must exist in the CommissionEstimate layout.
        /// </summary>
        private ProgressBar _loading;
        private TextView _nameLabel;
        private EditText _workCompletedPercent;
        private Button _assignRemainder;
        private TextView _commissionPercentRemaining;
        private EditText _workCompletedAmount;
        private TextView _techCommissionTotal;
        private TextView _workCompletedAmountLabel;
        private TextView _techCommissionPercent;

        /// <summary>
        /// Passes all five arguments unchanged to the view model, so any totals or percentages are
        /// worked out there.
        /// </summary>
        public CommissionEstimate(CommissionTech commissionTech, double estimateTotalPrice, double unavailableEstimateCommissionPercent, bool canEdit, bool isEstimateOwner)
        {
            ViewModel = new MobileCore.ViewModels.Commissions.CommissionEstimate(commissionTech, estimateTotalPrice, unavailableEstimateCommissionPercent, canEdit, isEstimateOwner);
        }

        /// <summary>
        /// ViewModel is not assigned here, so with this constructor it stays unset until something
        /// else provides it.
        /// </summary>
        public CommissionEstimate() { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null root means no layout parameters from the container are applied
            // to the view.
            var view = inflater.Inflate(Resource.Layout.CommissionEstimate, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Uses the activity's ActionBar, not a support action bar, to show the up arrow.
            // Setting HasOptionsMenu on each resume makes sure the Save menu is requested.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates through the activity's MenuInflater rather than the inflater argument.
            Activity.MenuInflater.Inflate(Resource.Menu.Save, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch(item.ItemId)
            {
                case Resource.Id.Menu_Save:
                    // Moving focus off the amount and percent fields fires their FocusChange, which is the
                    // signal that pushes the typed text into the view model; without it an edit
                    // still in progress would be lost before DoneCommand runs.
                    _workCompletedAmount.ClearFocus();
                    _workCompletedPercent.ClearFocus();
                    // Returning true marks the Save item as handled, so it is not passed on to the
                    // base class.
                    ViewModel.DoneCommand.Execute(null);

                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        protected override void SetupUserInterface(View view)
        {
            _loading = view.FindViewById<ProgressBar>(Resource.Id.Loading);
            _nameLabel = view.FindViewById<TextView>(Resource.Id.Name);
            _workCompletedPercent = view.FindViewById<EditText>(Resource.Id.WorkCompletedPercent);
            _workCompletedAmount = view.FindViewById<EditText>(Resource.Id.WorkCompletedAmount);
            _workCompletedAmountLabel = view.FindViewById<TextView>(Resource.Id.WorkCompletedAmountLabel);
            _assignRemainder = view.FindViewById<Button>(Resource.Id.AssignRemaining);
            _commissionPercentRemaining = view.FindViewById<TextView>(Resource.Id.CommissionPercentRemaining);
            _techCommissionTotal = view.FindViewById<TextView>(Resource.Id.TechCommissionTotal);
            _techCommissionPercent = view.FindViewById<TextView>(Resource.Id.TechCommissionPercent);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.TechHeader, vc => vc._nameLabel.Text)
                .DisposeWith(ControlBindings.Value);
            // These two-way bindings copy the typed text to the view model only when FocusChange
            // fires, not on every keystroke.
            this.Bind(ViewModel, vm => vm.WorkPriceFloatField, vc => vc._workCompletedAmount.Text, _workCompletedAmount.Events().FocusChange)
                .DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.WorkPercentFloatField, vc => vc._workCompletedPercent.Text, _workCompletedPercent.Events().FocusChange)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.EstimateCommissionPercentRemainingFormatted, vc => vc._commissionPercentRemaining.Text)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.CommissionTechPriceFormatted, vc => vc._techCommissionTotal.Text)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.CommissionPercentFormatted, vc => vc._techCommissionPercent.Text)
                .DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.AssignRemainingCommand, vc => vc._assignRemainder)
                .DisposeWith(ControlBindings.Value);
            // CanEdit enables or disables the amount field, the percent field and the
            // assign-remaining button together.
            this.OneWayBind(ViewModel, vm => vm.CanEdit, vc => vc._workCompletedAmount.Enabled)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.CanEdit, vc => vc._workCompletedPercent.Enabled)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.CanEdit, vc => vc._assignRemainder.Enabled)
                .DisposeWith(ControlBindings.Value);

            // Invisible hides the tech totals and amount controls but keeps their space, so the
            // layout does not shift when ownership changes.
            this.WhenAnyValue(x => x.ViewModel.IsNotEstimateOwner)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isNotEstimateOwner =>
                {
                    _techCommissionTotal.Visibility = _techCommissionPercent.Visibility = _workCompletedAmount.Visibility =
                        _workCompletedAmountLabel.Visibility = isNotEstimateOwner ? ViewStates.Invisible : ViewStates.Visible;
                })
                .DisposeWith(ControlBindings.Value);

            // Every value the NavigateBackCommand emits pops one entry off the fragment back
            // stack.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings.Value);

            // AssignRemainingCommand produces a success flag. A true result shows nothing, and a
            // false result shows a modal alert explaining that more than 100% has already been
            // assigned.
            this.WhenAnyObservable(x => x.ViewModel.AssignRemainingCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    if (!success)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Assignment Failed", "You have already assigned more than 100% of the available commission. Review your previous assignments and bring the total below 100% before using this feature.", Strings.Common_Ok);
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // Gone removes the progress bar from the layout while not loading, unlike the
            // Invisible used for the owner-only fields.
            this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
