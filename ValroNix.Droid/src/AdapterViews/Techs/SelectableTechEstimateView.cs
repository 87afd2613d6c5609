/*
 * Shows one selectable estimate as a row in an Android adapter list. The estimate's vehicle
 * description, display price and selection state flow one way from the SelectableEstimate into the
 * cell's name label, price label and checkbox.
 */
using Android.Content;
using Android.Views;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Estimates;
using Android.Widget;
using ReactiveUI;

namespace ValroNix.Droid.AdapterViews.Techs
{
    public class SelectableTechEstimateView : AdapterViewBase<SelectableEstimate>
    {
        TextView Techs_SelectableTechEstimateListCell_Name { get; set; }
        TextView Techs_SelectableTechEstimateListCell_Price { get; set; }
        CheckBox Techs_SelectableTechEstimateListCell_CheckBox { get; set; }

        public SelectableTechEstimateView (SelectableEstimate viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.Techs_SelectableTechEstimateListCell, parent, false, true)
        {
            // Set before the bindings below so that they read from this row's view model.
            ViewModel = viewModel;

            // Each binding is added to ControlBindings.Value so that it is disposed along with the
            // cell's other bindings.
            this.OneWayBind (ViewModel, vm => vm.Estimate.VehicleDescriptionFormatted, vc => vc.Techs_SelectableTechEstimateListCell_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind (ViewModel, vm => vm.Estimate.DisplayPrice, vc => vc.Techs_SelectableTechEstimateListCell_Price.Text).DisposeWith(ControlBindings.Value);
            // This binding is one-way, so toggling the checkbox never writes back to IsSelected.
            // Selection changes only reach the cell from the view model side.
            this.OneWayBind (ViewModel, vm => vm.IsSelected, vc => vc.Techs_SelectableTechEstimateListCell_CheckBox.Checked).DisposeWith(ControlBindings.Value);
        }
    }
}
