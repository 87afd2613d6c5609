/*
 * Shows one site invitation as a list cell and keeps its controls in sync with a SiteAccountInvite
 * view model through two-way ReactiveUI bindings. The constructor sets the view model and then
 * wires the site name, the selection and site-manager checkboxes, a single commission field and
 * four per-vehicle rate fields. Two subscriptions then show or hide either the single commission
 * field or the four per-vehicle fields, following two flags on the view model. Every binding and
 * subscription is added to ControlBindings.Value, so disposing that releases them all together.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ReactiveUI;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;

namespace ValroNix.Droid.AdapterViews.ProjectSiteUsers
{
	/// <summary>
	/// Adapter cell for one SiteAccountInvite; it gets its layout from
	/// Resource.Layout.SelectableInvitationSiteView through the base constructor.
	/// </summary>
	public class SelectableInvitationSiteView : AdapterViewBase<SiteAccountInvite>
	{
		private TextView selectableSiteCell_name { get; set; }
		private CheckBox selectableSiteCell_checkBox { get; set; }
		private CheckBox selectableSiteCell_isSiteManagerCheckbox { get; set; }
		/// <summary>
		/// The single commission field and the four per-vehicle fields below use the same
		/// floating-label control, so they can be shown as alternatives.
		/// </summary>
		private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText selectableSiteCell_commission { get; set; }
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText selectableSiteCell_commissionCar { get; set; }
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText selectableSiteCell_commissionSuv { get; set; }
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText selectableSiteCell_commissionVan { get; set; }
        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText selectableSiteCell_commissionTruck { get; set; }

        public SelectableInvitationSiteView(SiteAccountInvite viewModel, Context context, ViewGroup parent)
			: base(context, Resource.Layout.SelectableInvitationSiteView, parent, false, true)
		{
			// The view model is assigned before any binding is made, so each binding starts from
			// this invite's current values.
			this.ViewModel = viewModel;

			// Name
			this.Bind(ViewModel, vm => vm.SiteName, vc => vc.selectableSiteCell_name.Text).DisposeWith(ControlBindings.Value);

			// Checkbox
			this.Bind(ViewModel, vm => vm.IsSelected, vc => vc.selectableSiteCell_checkBox.Checked).DisposeWith(ControlBindings.Value);

			// Is Site Manager
			this.Bind(ViewModel, vm => vm.IsSiteManager, vc => vc.selectableSiteCell_isSiteManagerCheckbox.Checked).DisposeWith(ControlBindings.Value);

            // Commission
            this.Bind(ViewModel, vm => vm.Commission, vc => vc.selectableSiteCell_commission.Text).DisposeWith(ControlBindings.Value);

            // Commission Car
            this.Bind(ViewModel, vm => vm.TechRateCar, vc => vc.selectableSiteCell_commissionCar.Text).DisposeWith(ControlBindings.Value);
            // Each per-vehicle field takes its Text from the rate and its Hint from the matching
            // title, so the floating label can name the vehicle type.
            this.Bind(ViewModel, vm => vm.TechRateCarTitle, vc => vc.selectableSiteCell_commissionCar.Hint).DisposeWith(ControlBindings.Value);

            // Commission Suv
            this.Bind(ViewModel, vm => vm.TechRateSuv, vc => vc.selectableSiteCell_commissionSuv.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.TechRateSuvTitle, vc => vc.selectableSiteCell_commissionSuv.Hint).DisposeWith(ControlBindings.Value);

            // Commission Van
            this.Bind(ViewModel, vm => vm.TechRateVan, vc => vc.selectableSiteCell_commissionVan.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.TechRateVanTitle, vc => vc.selectableSiteCell_commissionVan.Hint).DisposeWith(ControlBindings.Value);

            // Commission Truck
            this.Bind(ViewModel, vm => vm.TechRateTruck, vc => vc.selectableSiteCell_commissionTruck.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.TechRateTruckTitle, vc => vc.selectableSiteCell_commissionTruck.Hint).DisposeWith(ControlBindings.Value);

            // Hide / Show commission depending on option
            this.WhenAnyValue(vc => vc.ViewModel.ShowSingleCommission)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(showCommission => selectableSiteCell_commission.Visibility = showCommission == true ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);

            // Both flags are observed on RxApp.MainThreadScheduler because Android views may only
            // be changed on the UI thread. Gone removes a field from the layout, so the cell
            // shrinks rather than leaving a blank gap.
            this.WhenAnyValue(vc => vc.ViewModel.ShowCommissionsPerCarType)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(showCommission =>
                {
                    // One state is computed once and applied to all four fields, so they appear
                    // and disappear together. For example, a flag of false sets each of the four
                    // to Gone.
                    var tempViewState = showCommission == true ? ViewStates.Visible : ViewStates.Gone;

                    selectableSiteCell_commissionCar.Visibility = tempViewState;
                    selectableSiteCell_commissionSuv.Visibility = tempViewState;
                    selectableSiteCell_commissionVan.Visibility = tempViewState;
                    selectableSiteCell_commissionTruck.Visibility = tempViewState;
                })
                .DisposeWith(ControlBindings.Value);
        }
	}
}
