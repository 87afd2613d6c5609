/*
 * A list cell that binds a selectable estimate to the four views of the
 * EstimateList_SelectableCell layout. The constructor has the base class build the cell from that
 * layout, sets ViewModel, then creates the bindings. Each binding is added to ControlBindings and
 * lives until that is disposed.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    /// <summary>
    /// List cell for an estimate that can be picked: its check box sets and follows IsSelected,
    /// beside the vehicle, the contact or company and the price with tax.
    /// </summary>
    public class SelectableEstimateView : AdapterViewBase<SelectableEstimate>
    {
        private CheckBox EstimateList_SelectableCell_CheckBox { get; set; }

        private TextView EstimateList_SelectableCell_Name { get; set; }

        private TextView EstimateList_SelectableCell_CompanyOrContactName { get; set; }

        private TextView EstimateList_SelectableCell_Price { get; set; }

        public SelectableEstimateView(SelectableEstimate viewModel, Context context, ViewGroup parent)
            : base(context, Resource.Layout.EstimateList_SelectableCell, parent, false, true)
        {
            // Must come before the bindings below, which all read from ViewModel.
            ViewModel = viewModel;

            // Two-way: ticking the box writes IsSelected, and a change to IsSelected made
            // elsewhere updates the box.
            this.Bind(ViewModel, vm => vm.IsSelected, vc => vc.EstimateList_SelectableCell_CheckBox.Checked).DisposeWith(ControlBindings.Value);
            // One-way: these texts follow the estimate's values, and nothing typed into them goes
            // back.
            this.OneWayBind(ViewModel, vm => vm.Estimate.VehicleDescriptionFormatted, vc => vc.EstimateList_SelectableCell_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Estimate.ContactOrCompanyNameFormatted, vc => vc.EstimateList_SelectableCell_CompanyOrContactName.Text).DisposeWith(ControlBindings.Value);
            // The price text shows DisplayPriceWithTax exactly as the estimate gives it; the cell
            // adds no formatting.
            this.OneWayBind(ViewModel, vm => vm.Estimate.DisplayPriceWithTax, vc => vc.EstimateList_SelectableCell_Price.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
