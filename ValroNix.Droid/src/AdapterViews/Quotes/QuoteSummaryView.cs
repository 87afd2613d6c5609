/*
 * Shows one quote summary as a list cell. The constructor stores the given view model, then binds
 * four of its values one way onto four text views, so the cell's text follows the view model. Each
 * binding is added to ControlBindings.Value, which ties its lifetime to that collection.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Quotes;
using ReactiveUI;
using Splat;

namespace ValroNix.Droid.AdapterViews.Quotes
{
    public class QuoteSummaryView : AdapterViewBase<ValroNix.MobileCore.ViewModels.Quotes.QuoteSummary>
    {
        #region Properties

        #region Xaml Fields

        TextView QuoteList_Cell_Number { get; set; }

        TextView QuoteList_Cell_Name { get; set; }

        TextView QuoteList_Cell_VehicleInformation { get; set; }

        TextView QuoteList_Cell_TotalPrice { get; set; }
        #endregion

        #endregion

        #region Constructor(s)

        public QuoteSummaryView(ValroNix.MobileCore.ViewModels.Quotes.QuoteSummary viewModel, Context context, ViewGroup parent) : base(context, 2130903240, parent, false, true)
        {
            // ViewModel must be set before the bindings below, because each OneWayBind call reads
            // it as its source.
            ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.Number, vc => vc.QuoteList_Cell_Number.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.Name, vc => vc.QuoteList_Cell_Name.Text).DisposeWith(ControlBindings.Value);
            // The vehicle and price labels bind to the view model's already formatted strings, so
            // this view does no formatting of its own.
            this.OneWayBind(ViewModel, vm => vm.VehicleDisplayInformationFormatted, vc => vc.QuoteList_Cell_VehicleInformation.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.TotalPriceFormatted, vc => vc.QuoteList_Cell_TotalPrice.Text).DisposeWith(ControlBindings.Value);
        }
        #endregion
    }
}
