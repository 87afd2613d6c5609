/*
 * Fills one row of an invoice list from an InvoiceSummary, using the PaidInFullList_Cell layout.
 * The check box, invoice number, company name and total are bound one way from the view model. The
 * vehicle text and the colour of the amount come from WhenAnyValue subscriptions observed on the
 * main thread, since they set view properties directly.
 */
using Android.Content;
using Android.Widget;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.MobileCore.Values;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Linq.Expressions;
using ReactiveUI;
using Splat;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.AdapterViews.Invoicing
{
    public class SelectableInvoiceView : AdapterViewBase<InvoiceSummary>
    {
        private CheckBox PaidInFullList_Cell_Check { get; set; }

        private TextView PaidInFullList_Cell_InvoiceNumber { get; set; }

        private TextView PaidInFullList_Cell_ContactName { get; set; }

        private TextView PaidInFullList_Cell_VehicleInfo { get; set; }

        private TextView PaidInFullList_Cell_AmountUnpaid { get; set; }

        public SelectableInvoiceView(InvoiceSummary viewModel, Context context, Android.Views.ViewGroup parent)
        : base(context, Resource.Layout.PaidInFullList_Cell, parent, false, true)
        {
            ViewModel = viewModel;

            // This binding is one way only, so toggling the check box on screen does not write
            // back to IsSelected.
            this.OneWayBind(ViewModel, vm => vm.IsSelected, vc => vc.PaidInFullList_Cell_Check.Checked).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.DisplayNumber, vc => vc.PaidInFullList_Cell_InvoiceNumber.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.ContactCompanyName, vc => vc.PaidInFullList_Cell_ContactName.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.DisplayTotalPrice, vc => vc.PaidInFullList_Cell_AmountUnpaid.Text).DisposeWith(ControlBindings.Value);
            this.WhenAnyValue(vc => vc.ViewModel.Vehicles)
               .ObserveOn(RxApp.MainThreadScheduler)
               .Subscribe(vehicles =>
               {
                   // A null or empty vehicle collection shows a "--" placeholder.
                   if (vehicles == null || !vehicles.Any())
                   {
                       PaidInFullList_Cell_VehicleInfo.Text = "--";
                       return;
                   }
                   else if (vehicles.Count() == 1)
                   {
                       var vehicle = vehicles.First();
                       // For example, Year "2019", Make "Ford", Model "F-150" and an empty Stock
                       // give "'19 Ford F-150    Stock: --". Math.Max keeps only the last two
                       // characters of the year, and a one-character year stays whole instead of
                       // throwing.
                       PaidInFullList_Cell_VehicleInfo.Text = $"'{(!string.IsNullOrEmpty(vehicle.Year) ? vehicle.Year.Substring(Math.Max(0, vehicle.Year.Length - 2)) : string.Empty)} {vehicle.Make} {vehicle.Model}    Stock: {(!string.IsNullOrEmpty(vehicle.Stock) ? vehicle.Stock : "--")}";
                       return;
                   }
                   // Two or more vehicles collapse to a count, for example "Multiple Vehicles
                   // (3)".
                   PaidInFullList_Cell_VehicleInfo.Text = $"Multiple Vehicles ({vehicles.Count()})";
               }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(vc => vc.ViewModel.IsLate)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLate =>
                {
                    // The colour is reapplied on every IsLate change, so a row that stops being
                    // late goes back to black.
                    PaidInFullList_Cell_AmountUnpaid.SetTextColor(isLate ? Colors.AlertRed.ToNative() : Colors.Black.ToNative());
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
