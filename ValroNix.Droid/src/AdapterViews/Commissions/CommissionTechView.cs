/*
 * Renders one technician row of a commission list. Four formatted strings from the view model are
 * bound one way into text views. Three subscriptions, observed on the main thread, hide the
 * payment and percent columns and switch the value text between alert and normal styling. Bindings
 * and subscriptions are handed to ControlBindings for disposal.
 */
using System;
using System.Reactive.Linq;

using Android.Views;
using Android.Widget;

using EightBot.BigBang.Droid.AdapterViews;

using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.MobileCore.Values;

using ReactiveUI;

using Splat;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.AdapterViews.Commissions
{
	public class CommissionTechView : AdapterViewBase<CommissionTech>
	{
		TextView CommissionTechList_Cell_AccountName { get; set; }
		TextView CommissionTechList_Cell_Value { get; set; }
		TextView CommissionTechList_Cell_CommissionPercent { get; set; }
		TextView CommissionTechList_Cell_Payment { get; set; }

		public CommissionTechView (CommissionTech viewModel, Android.Content.Context ctx, Android.Views.ViewGroup parent) : base (ctx, Resource.Layout.CommissionTechList_Cell, parent)
		{
			ViewModel = viewModel;

			this.OneWayBind (ViewModel, vm => vm.AccountNameFormatted, vc => vc.CommissionTechList_Cell_AccountName.Text)
			    .DisposeWith(ControlBindings.Value);    
			
			this.OneWayBind (ViewModel, vm => vm.DisplayValue, vc => vc.CommissionTechList_Cell_Value.Text)
			    .DisposeWith(ControlBindings.Value);

			this.OneWayBind (ViewModel, vm => vm.CommissionPriceFormatted, vc => vc.CommissionTechList_Cell_Payment.Text)
				.DisposeWith(ControlBindings.Value);

			this.OneWayBind (ViewModel, vm => vm.CommissionPercentFormatted, vc => vc.CommissionTechList_Cell_CommissionPercent.Text)
				.DisposeWith(ControlBindings.Value);           

			//Visibility
			this.WhenAnyValue (x => x.ViewModel.HidePrice)
				.ObserveOn (RxApp.MainThreadScheduler)
				.Subscribe (hidden => CommissionTechList_Cell_Payment.Visibility = hidden ? ViewStates.Invisible : ViewStates.Visible)
			    .DisposeWith (ControlBindings.Value);

			// Invisible rather than Gone keeps the hidden view's space in the layout, so the other
			// columns in the row do not shift.
			this.WhenAnyValue (x => x.ViewModel.HideCommissionPercent)
				.ObserveOn (RxApp.MainThreadScheduler)
				.Subscribe (hidden => CommissionTechList_Cell_CommissionPercent.Visibility = hidden ? ViewStates.Invisible : ViewStates.Visible)
			    .DisposeWith (ControlBindings.Value);		

			// The three values are combined so the styling is worked out again whenever any one of
			// them changes.
			this.WhenAnyValue (x => x.ViewModel.PanelCount, x => x.ViewModel.HidePanels, x => x.ViewModel.AlertPercent, (PanelCount, HidePanels, AlertPercent) => new {PanelCount, HidePanels, AlertPercent })
				.ObserveOn (RxApp.MainThreadScheduler)
				.Subscribe (x => {

					// && binds tighter than ||, so this alerts when AlertPercent is set, or when
					// there are no panels and panels are not hidden. For example, PanelCount 0
					// with HidePanels true and AlertPercent false gives black bold.
					if (x.PanelCount == 0 && !x.HidePanels || x.AlertPercent) {
						CommissionTechList_Cell_Value.SetTextColor(Colors.AlertRed.ToNative());
						CommissionTechList_Cell_Value.SetTypeface(null, Android.Graphics.TypefaceStyle.Italic);
					} else {
						CommissionTechList_Cell_Value.SetTextColor(Colors.Black.ToNative());
						CommissionTechList_Cell_Value.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
					}

				})	
				.DisposeWith (ControlBindings.Value);						
		}
	}
}
