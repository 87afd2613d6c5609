/*
 * Renders one Estimate as a row in an adapter-backed list, inflating the Estimate_Simple_Cell
 * layout without attaching it to the parent. After the estimate is stored as the view model, its
 * vehicle description and tax-inclusive total are bound one way as text. A tech-commission flag
 * drives an indicator's visibility.
 */
#region [ USINGS ] 
using ValroNix.MobileCore.ViewModels.Estimates;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;
using ReactiveUI;
#endregion // USINGS
namespace ValroNix.Droid.AdapterViews.Estimates
{
    /// <summary>
    /// Estimate Simple Cell View
    /// </summary>
    public class SimpleEstimateView : AdapterViewBase<Estimate>
    {
        #region — —  Local Fields —
        #region — — — Fields — — —
        TextView SimpleEstimateCell_Name { get; set; }
        TextView SimpleEstimateCell_Price { get; set; }
        TextView SimpleEstimateCell_TechAssigned { get; set; }
        #endregion // — — — Fields — — —
        #endregion // —  Local Fields —

        #region —— Constructor ——
        #region — Adapter Estimate Cell Tasks –
        public SimpleEstimateView(Estimate viewModel, Context ctx, ViewGroup parent) :
            base(ctx, Resource.Layout.Estimate_Simple_Cell, parent, attachToRoot: false, loadBindings: true)
        {
            this.ViewModel = viewModel;
            this.OneWayBind(ViewModel, vm => vm.VehicleDescriptionFormatted, c => c.SimpleEstimateCell_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.TotalPriceWithTaxFormatted, c => c.SimpleEstimateCell_Price.Text).DisposeWith(ControlBindings.Value);
            // The boolean is converted to a visibility state, so true gives Visible and false
            // gives Invisible; Invisible hides the indicator but keeps its layout space, so the
            // row does not shift.
            this.OneWayBind(ViewModel, vm => vm.HasTechCommissions, c => c.SimpleEstimateCell_TechAssigned.Visibility, x => x ? ViewStates.Visible : ViewStates.Invisible).DisposeWith(ControlBindings.Value);
        }
        #endregion // — Adapter Estimate Cell Tasks –
        #endregion // —— Constructor ——
    }
}
