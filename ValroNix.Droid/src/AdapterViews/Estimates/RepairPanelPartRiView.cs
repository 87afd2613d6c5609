/*
 * Renders one RI item as a row in the estimate's repair panel. The constructor stores the view
 * model and then ties its name, formatted total price and formatted labor hours to the row's text
 * views through one-way bindings. Each binding is added to ControlBindings.Value, so disposing
 * that group detaches the row from its item.
 */
using EightBot.BigBang.Droid.AdapterViews;
using Android.Views;
using Android.Content;
using Android.OS;
using System.Reactive.Disposables;
using EightBot.BigBang.Extensions;
using ReactiveUI;
using System.Reactive.Concurrency;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.Services;
using ModernHttpClient;
using System.Reactive;
using Android.Widget;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class RepairPanelPartRiView : AdapterViewBase<RIItem>
    {
        private TextView estimate_RItitle { get; set; }

        private TextView estimate_quantity { get; set; }

        private TextView estimate_laborHours { get; set; }

        private TextView estimate_totalPrice { get; set; }

        public RepairPanelPartRiView(RIItem viewModel, Context ctx, ViewGroup parent)
            : base(ctx, Resource.Layout.EstimateRepairPanelPart_RICell, parent, false, true)
        {
            // The view model must be set before the bindings are created, because each binding
            // reads ViewModel.
            ViewModel = viewModel;

            // Bind the estimate_RItitle view to the model's Name property
            this.OneWayBind(ViewModel, vm => vm.Name, c => c.estimate_RItitle.Text).DisposeWith(ControlBindings.Value);

            // The text shows TotalPriceFormatted as it is, so formatting comes entirely from the
            // view model.
            this.OneWayBind(ViewModel, vm => vm.TotalPriceFormatted, c => c.estimate_totalPrice.Text).DisposeWith(ControlBindings.Value);

            // Labor hours are bound as preformatted text rather than a number.
            this.OneWayBind(ViewModel, vm => vm.LaborHoursFormatted, c => c.estimate_laborHours.Text).DisposeWith(ControlBindings.Value);

        }

        public void ResetInterface()
        {

        }
    }
}
