/*
 * Renders one invoice summary as a list cell. The constructor inflates the cell layout through the
 * base class, assigns the view model, then wires one-way bindings and reactive subscriptions that
 * push view model values into the cell's text views. Every binding and subscription is added to
 * ControlBindings.Value so they can be disposed together. The subscriptions observe on
 * RxApp.MainThreadScheduler because they change Android views.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Invoicing;
using Android.Widget;
using ReactiveUI;
using System.Reactive.Linq;
using ValroNix.MobileCore.Values;
using Splat;
using System.Reactive.Subjects;

namespace ValroNix.Droid.AdapterViews.Invoicing
{
    public class InvoiceView : AdapterViewBase<InvoiceSummary>
    {
        /// <summary>
        /// These text views are the targets that every binding and subscription in the constructor
        /// writes to.
        /// </summary>
        TextView InvoiceListCell_Number { get; set; }
        TextView InvoiceListCell_Name { get; set; }
        TextView InvoiceListCell_Vehicle { get; set; }
        TextView InvoiceListCell_Price { get; set; }
        TextView InvoiceListCell_PartialPayment { get; set; }
        TextView InvoiceListCell_SentStatus { get; set; }

        public InvoiceView(InvoiceSummary viewModel, Context context, ViewGroup parent)
            : base(context, Resource.Layout.view_invoice_cell, parent)
        {
            // ViewModel is assigned before any binding because the OneWayBind calls and
            // WhenAnyValue chains below read from it.
            ViewModel = viewModel;

            //Bindings
            this.OneWayBind(ViewModel, vm => vm.DisplayNumber, vc=>vc.InvoiceListCell_Number.Text)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.ContactCompanyName, vc => vc.InvoiceListCell_Name.Text)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.DisplayTotalPrice, vc=>vc.InvoiceListCell_Price.Text)
                .DisposeWith(ControlBindings.Value);

            //Mathy Bindings
            this.WhenAnyValue(vc => vc.ViewModel.Vehicles).ObserveOn(RxApp.MainThreadScheduler).Subscribe(vehicles =>
                {
                    // A null or empty vehicle list shows "--". One vehicle shows its details, and
                    // more than one shows only a count, such as "Multiple Vehicles (3)".
                    if (vehicles == null || !vehicles.Any())
                        InvoiceListCell_Vehicle.Text = "--";
                    else if (vehicles.Count() == 1)
                    {
                        var vehicle = vehicles.First();
                        // Year is cut to its last two digits, so "2015" gives "'15 Make Model
                        // Stock: ...". Math.Max keeps the start at 0 so a short year such as "5"
                        // stays "5". A null or empty stock shows "--".
                        InvoiceListCell_Vehicle.Text = string.Format("'{0} {1} {2}    Stock: {3}",
                                                                     !string.IsNullOrEmpty(vehicle.Year) ? vehicle.Year.Substring(Math.Max(0, vehicle.Year.Length - 2)) : string.Empty,
                                                                     vehicle.Make,
                                                                     vehicle.Model,
                                                                     !string.IsNullOrEmpty(vehicle.Stock) ? vehicle.Stock : "--");
                    }
                    else
                        InvoiceListCell_Vehicle.Text = string.Format("Multiple Vehicles ({0})", vehicles.Count());
                })
                .DisposeWith(ControlBindings.Value);

            // The price text turns AlertRed when IsLate is true and black otherwise. The color
            // comes from ViewModel.IsLate, not from the emitted value.
            this.WhenAnyValue(vc => vc.ViewModel.IsLate).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isPaid =>
                InvoiceListCell_Price.SetTextColor(ViewModel.IsLate ? Colors.AlertRed.ToNative() : Colors.Black.ToNative()))
                .DisposeWith(ControlBindings.Value);

            // Show the partial payment text view only when an unpaid amount is set, greater than 0 and less than the net total
            this.WhenAnyValue(vc => vc.ViewModel.AmountUnpaid, vc=> vc.ViewModel.NetTotalPrice)
                .ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
                {
                    // Item1 is AmountUnpaid and Item2 is NetTotalPrice, in the order they are
                    // passed to WhenAnyValue.
                    var unpaidAmount = args.Item1;
                    var credits = args.Item2;
                    // Unpaid 40 with a net total of 100 shows the view. Unpaid 0 or unpaid 100
                    // hides it.
                    InvoiceListCell_PartialPayment.Visibility = unpaidAmount > 0 && unpaidAmount < credits ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            // Handle visibility of the sent view based on sent date 
            this.WhenAnyValue(vc => vc.ViewModel.SentDate)
                .ObserveOn(RxApp.MainThreadScheduler).Subscribe(sentDate =>
                {
                    // The sent status view is visible only while SentDate is null and is hidden
                    // once a date is set.
                    InvoiceListCell_SentStatus.Visibility = sentDate == null ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
