/*
 * Renders one REPLItem as a row in an adapter-backed list, inflating the
 * Repair_Panel_Part_Repl_Cell layout without attaching it to the parent. The constructor stores
 * the item as the view model and then binds its name and four preformatted values (quantity, unit
 * price, labor hours, total price) one way into text views. The row therefore follows changes on
 * the item but never writes back to it.
 */
#region [ USINGS ] 
using ValroNix.MobileCore.ViewModels.RepairOperation;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;
using ValroNix.Droid;
using ValroNix.MobileCore;
using ValroNix.Droid.Controls;
using ReactiveUI;
#endregion // USINGS
namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class RepairPanelPartReplView: AdapterViewBase<REPLItem>
    {
        #region — —  Local Fields —
        #region — — — Estimates — — —
        TextView estimate_ReplTitle { get; set; }
        TextView estimate_quantity { get; set; }
        TextView estimate_unitPrice { get; set; }
        TextView estimate_laborHours { get; set; }
        TextView estimate_totalPrice { get; set; }
        #endregion // — — — Estimates — — —
        #endregion // —  Local Fields —
        #region —— Constructor ——
        #region — Adapter Estimate Cell Tasks –
        public RepairPanelPartReplView(REPLItem viewModel, Context ctx, ViewGroup parent) :
            base(ctx, Resource.Layout.Repair_Panel_Part_Repl_Cell, parent, attachToRoot: false, loadBindings: true)
        {
            // The view model is assigned before any binding is created, so each binding has its
            // source from the start.
            this.ViewModel = viewModel;

            // Each binding is registered with ControlBindings.Value so it is disposed along with
            // that collection rather than keeping a subscription to the view model alive.
            this.OneWayBind(ViewModel, vm => vm.Name, c => c.estimate_ReplTitle.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.QuantityFormatted, c => c.estimate_quantity.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.PriceFormatted, c => c.estimate_unitPrice.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.LaborHoursFormatted, c => c.estimate_laborHours.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.TotalPriceFormatted, c => c.estimate_totalPrice.Text).DisposeWith(ControlBindings.Value);
        }
        #endregion // — Adapter Estimate Cell Tasks –
        #endregion // —— Constructor ——
        #region — —  Methods  —
        /// <summary>
        /// Resets the interface.
        /// </summary>
        public void ResetInterface()
        {
        }
        #endregion // — —  Methods  —    
    }
}
