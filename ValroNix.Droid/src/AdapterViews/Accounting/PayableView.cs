/*
 * Shows one payable as a list cell, filling four text fields from the payable's formatted number,
 * owner name, unpaid amount and due date, and colouring the amount by lateness.
 */
using System;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Accounting;
using ReactiveUI;
using Splat;

namespace ValroNix.Droid.AdapterViews.Accounting
{
    public class PayableView : AdapterViewBase<Payable>
    {
        TextView PayableList_Cell_Number { get; set; }
        TextView PayableList_Cell_Name { get; set; }
        TextView PayableList_Cell_Amount { get; set; }
        TextView PayableList_Cell_DueDate { get; set; }

        /// <summary>
        /// ViewModel is set first so each binding below reads from this payable; every subscription
        /// is added to ControlBindings.Value so it can be disposed with the others.
        /// </summary>
        public PayableView(Payable viewModel, Android.Content.Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.PayableView, parent, false, true)
        {
            ViewModel = viewModel;
            this.OneWayBind(ViewModel, vm => vm.PayableNumberFormatted, vc => vc.PayableList_Cell_Number.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.OwnerNameFormatted, vc => vc.PayableList_Cell_Name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.AmountUnpaidFormatted, vc => vc.PayableList_Cell_Amount.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.DueDateFormatted, vc => vc.PayableList_Cell_DueDate.Text).DisposeWith(ControlBindings.Value);
            // Late means due before midnight today, so a payable due today stays green and one due
            // yesterday turns red; the colour updates only when DueDate changes, not when the day
            // rolls over.
            this.WhenAnyValue(x => x.ViewModel.DueDate).Select(dueDate => dueDate < DateTime.Now.Date).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLate => PayableList_Cell_Amount.SetTextColor(isLate ? MobileCore.Values.Colors.AlertRed.ToNative() : MobileCore.Values.Colors.AlertGreen.ToNative())).DisposeWith(ControlBindings.Value);
        }
    }
}
