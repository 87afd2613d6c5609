/*
 * Shows one estimate as a read-only list cell. The base class is given the condensed-cell layout,
 * and the constructor then binds the vehicle description and tax-inclusive price to the cell's
 * text views. It also dims the cell whenever the estimate has an invoice. Every subscription is
 * added to ControlBindings.Value, so it lives only as long as that shared disposable group.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.Estimates;
using EightBot.BigBang.Droid.AdapterViews;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Splat;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Values;




namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class EstimateCondensedView : AdapterViewBase<Estimate>
    {
        private RelativeLayout EstimateList_CondensedCell_RootLayout { get; set; }

        private TextView EstimateList_CondensedCell_Name { get; set; }

        private TextView EstimateList_CondensedCell_Price { get; set; }

        public EstimateCondensedView(Estimate viewModel, Context context, ViewGroup parent)
            : base(context, Resource.Layout.EstimateList_CondensedCell, parent, false, true)
        {
            // The view model is assigned first because the bindings and the HasInvoice watch below
            // all read it.
            ViewModel = viewModel;

            // The chained assignment sets all five flags to false in one statement, so the root
            // layout ignores taps and focus.
            this.EstimateList_CondensedCell_RootLayout.FocusableInTouchMode = this.EstimateList_CondensedCell_RootLayout.Enabled = this.EstimateList_CondensedCell_RootLayout.Focusable = this.EstimateList_CondensedCell_RootLayout.LongClickable = this.EstimateList_CondensedCell_RootLayout.Clickable = false;

			this.EstimateList_CondensedCell_RootLayout.SetBackgroundColor(Colors.White.ToNative());

            this.OneWayBind(ViewModel, vm => vm.VehicleDescriptionFormatted, vc => vc.EstimateList_CondensedCell_Name.Text).DisposeWith(ControlBindings.Value);

			this.OneWayBind(ViewModel, vm => vm.DisplayPriceWithTax, vc => vc.EstimateList_CondensedCell_Price.Text).DisposeWith(ControlBindings.Value);

			// Changes are moved to the main thread before View.Alpha is set. A true HasInvoice
			// gives 0.5 (half-faded), and false gives 1 (fully opaque).
			this.WhenAnyValue (x => x.ViewModel.HasInvoice).ObserveOn (RxApp.MainThreadScheduler).Subscribe (x => {
				View.Alpha = x ? 0.5f : 1f;
			}).DisposeWith (ControlBindings.Value);

        }
    }
}
