/*
 * Builds one list cell for a repair operation from the InvoicePanels_Cell layout, with a check box
 * that shows the operation's name and a text view that shows its total price. The check box's
 * checked state is two-way bound to IsSelected, so ticking it updates the view model. While
 * TechAssigned is true the check box is disabled and its text turns light gray; otherwise it is
 * enabled and black.
 */
using Android.Content;
using Android.Widget;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Estimates;
using System;
using ReactiveUI;
using Splat;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
namespace ValroNix.Droid.AdapterViews.Invoicing
{
    public class InvoicePanelView : AdapterViewBase<SelectableEstimateItemRepairOperation>
    {
        public CheckBox InvoicePanels_Cell_CheckBox { get; set; }

        public TextView InvoicePanels_Cell_Price { get; set; }

        public InvoicePanelView(SelectableEstimateItemRepairOperation viewModel, Context ctx, Android.Views.ViewGroup parent) : base(ctx, Resource.Layout.InvoicePanels_Cell, parent, false, true)
        {
            ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.EstimateItemRo.NameFormatted, c => c.InvoicePanels_Cell_CheckBox.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.EstimateItemRo.TotalPriceFormatted, c => c.InvoicePanels_Cell_Price.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.IsSelected, vc => vc.InvoicePanels_Cell_CheckBox.Checked)
                .DisposeWith(ControlBindings.Value);

            // Every binding and subscription here is added to ControlBindings.Value so they are
            // all disposed together instead of outliving the cell.
            this.WhenAnyValue(x => x.ViewModel.EstimateItemRo.TechAssigned)
                .Subscribe(techAssigned =>
                {
                    InvoicePanels_Cell_CheckBox.Enabled = !techAssigned;
                    InvoicePanels_Cell_CheckBox.SetTextColor(techAssigned ? Colors.LightGray.ToNative() : Colors.Black.ToNative());
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
