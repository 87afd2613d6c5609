/*
 * Android screen for editing one per-vehicle cost while showing the selected estimates, their
 * estimated total and the resulting new total, all driven by the matching view model.
 * SetupUserInterface looks up the widgets, and BindControls then ties them to view model
 * properties, registering every binding with ControlBindings so they can be disposed together. The
 * save menu item runs the view model's SaveCommand, and each result from NavigateBackCommand pops
 * this fragment off the back stack.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using EightBot.BigBang.Droid.Fragments;

using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Quotes;

using EightBot.BigBang.ViewModel;
using System.Reactive.Linq;
using Splat;
using ReactiveUI;
using ValroNix.Droid.AdapterViews.Estimates;
using System.Reactive;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Droid.Extensions;

namespace ValroNix.Droid.Fragments.Quotes
{
	public class EditPerVehicleCost : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Quotes.EditPerVehicleCost>
    {
		/// <summary>
		/// Assigned each time the options menu is created, from the inflated save item.
		/// </summary>
		IMenuItem SaveButton;

        EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText PerVehicleCost;

        Android.Widget.ListView EstimateList;
        Android.Widget.TextView EstimatedTotal;
        Android.Widget.TextView NewTotal;

        ReactiveListAdapter<MobileCore.ViewModels.Estimates.Estimate> EstimateListAdapter;

		public EditPerVehicleCost()
		{
			ViewModel = new ValroNix.MobileCore.ViewModels.Quotes.EditPerVehicleCost();
		}

        /// <summary>
        /// The initial cost may be null; both values go straight to the view model.
        /// </summary>
        public EditPerVehicleCost(double? perVehicleCost, IEnumerable<MobileCore.ViewModels.Estimates.Estimate> estimates)
		{
			ViewModel = new ValroNix.MobileCore.ViewModels.Quotes.EditPerVehicleCost(perVehicleCost, estimates);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            // Inflated with no parent, so the returned view is detached and layout params from the
            // container are not applied.
            View view = inflater.Inflate(ValroNix.Droid.Resource.Layout.edit_per_vehicle_cost, null, false);

			base.OnCreateView(inflater, container, savedInstanceState);

			return view;
		}

        public override void OnResume()
        {
			base.OnResume();

			((Activity)Activity).ActionBar.SetDisplayHomeAsUpEnabled(true);

			// Set on resume, so the save menu is only requested once the fragment is active.
			HasOptionsMenu = true;
        }

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
			((Activity)Activity).MenuInflater.Inflate(Resource.Menu.edit_per_vehicle_cost_menu, menu);

			SaveButton = menu.FindItem(ValroNix.Droid.Resource.Id.save);

			base.OnCreateOptionsMenu(menu, inflater);
		}

        public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int ItemId = item.ItemId;
			
            // Save runs SaveCommand with a null parameter and consumes the event; any other item
            // falls through to the base handling.
            if (ItemId == ValroNix.Droid.Resource.Id.save)
            {
				((ICommand)ViewModel.SaveCommand).Execute(null);
                return true;
            }

			return base.OnOptionsItemSelected(item);
		}

		protected override void SetupUserInterface(View view)
		{
            PerVehicleCost = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(ValroNix.Droid.Resource.Id.perVehicleCost);

            EstimateList = view.FindViewById<ListView>(ValroNix.Droid.Resource.Id.estimateList);
            EstimatedTotal = view.FindViewById<TextView>(ValroNix.Droid.Resource.Id.estimatedTotal);
            NewTotal = view.FindViewById<TextView>(ValroNix.Droid.Resource.Id.newTotal);
		}

		protected override void BindControls()
		{
            // The adapter renders ViewModel.SelectedEstimates, building an EstimateCondensedView
            // per row.
            EstimateList.Bind(EstimateListAdapter = new ReactiveListAdapter<MobileCore.ViewModels.Estimates.Estimate>(ViewModel.SelectedEstimates, (viewModel, parent) =>
                new EstimateCondensedView(viewModel, Activity, parent))).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);
            // Two-way binding keeps the typed text and PerVehicleCostField in sync, while the two
            // total labels below only follow the view model.
            this.Bind(ViewModel, vm => vm.PerVehicleCostField, vc => vc.PerVehicleCost.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.EstimateTotalFormatted, vc => vc.EstimatedTotal.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.EstimatedPerVehicleTotalFormatted, vc => vc.NewTotal.Text).DisposeWith(ControlBindings.Value);

			// Results may arrive off the UI thread, so they are moved to the main scheduler before
			// touching the FragmentManager.
			this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(
					result =>
					{
						this.FragmentManager.PopBackStack();
					}
				).DisposeWith(ControlBindings.Value);
		}
	}
}
