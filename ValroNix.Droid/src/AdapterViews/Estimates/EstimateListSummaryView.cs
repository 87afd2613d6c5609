/*
 * Renders one estimate summary row in an Android list by inflating a layout and binding its
 * controls to an EstimateListSummary view model. The constructor assigns ViewModel first and then
 * wires every control. Text fields use one-way bindings. The lock icon, repair-order status icon,
 * supplement background and invoice-number visibility are driven by WhenAnyValue subscriptions
 * observed on the main thread scheduler. Every binding and subscription is added to
 * ControlBindings so they can be released together.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    public class EstimateListSummaryView : AdapterViewBase<EstimateListSummary>
    {
        private TextView EstimateList_EstimateListSummaryCell_Vehicle { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_Vin { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_PrimaryContact { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_WrittenBy { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_ProjectSite { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_TotalPrice { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_Supplement { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_TechAssigned { get; set; }

        private ImageView EstimateList_EstimateListSummaryCell_Status { get; set; }

        private ImageView EstimateList_EstimateListSummaryCell_ROStatus { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_InvoiceNumber { get; set; }

        private TextView EstimateList_EstimateListSummaryCell_PaidInvoiceNumber { get; set; }

        public EstimateListSummaryView (EstimateListSummary viewModel, Context context, ViewGroup parent) : base(context, Resource.Layout._EstimateListSummaryView, parent, false, true)
        {
            // Assigned before any binding is created, so each WhenAnyValue subscription below
            // reads through this model and immediately emits its current values to the row.
            ViewModel = viewModel;

            this.OneWayBind(ViewModel, vm => vm.FormattedVehicleName, vc => vc.EstimateList_EstimateListSummaryCell_Vehicle.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.FormattedVin, vc => vc.EstimateList_EstimateListSummaryCell_Vin.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.FormattedPrimaryContactName, vc => vc.EstimateList_EstimateListSummaryCell_PrimaryContact.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.FormattedWrittenByName, vc => vc.EstimateList_EstimateListSummaryCell_WrittenBy.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.FormattedProjectSiteName, vc => vc.EstimateList_EstimateListSummaryCell_ProjectSite.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.FormattedTotalPriceWithTax, vc => vc.EstimateList_EstimateListSummaryCell_TotalPrice.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.FormattedSupplementDisplay, vc => vc.EstimateList_EstimateListSummaryCell_Supplement.Text).DisposeWith(ControlBindings.Value);

            // The supplement text comes from the binding above; this subscription only swaps that
            // view's background, choosing the highlighted drawable when the flag is true and the
            // plain one otherwise.
            this.WhenAnyValue(x => x.ViewModel.HighlightSupplementDisplay)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(highlight =>
                    {
                        EstimateList_EstimateListSummaryCell_Supplement.Background = context.Resources.GetDrawable(highlight ? Resource.Drawable.estimate_list_supp_highlighted : Resource.Drawable.estimate_list_supp_not_highlighted);
                    }
                ).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.AssignedTechs, vc => vc.EstimateList_EstimateListSummaryCell_TechAssigned.Text).DisposeWith(ControlBindings.Value);

            this.OneWayBind(ViewModel, vm => vm.InvoiceNumber, vc => vc.EstimateList_EstimateListSummaryCell_InvoiceNumber.Text).DisposeWith(ControlBindings.Value);

            // Both invoice views show the same InvoiceNumber; which one is visible is decided by
            // the HasInvoice and IsInvoicePaid subscription at the end.
            this.OneWayBind(ViewModel, vm => vm.InvoiceNumber, vc => vc.EstimateList_EstimateListSummaryCell_PaidInvoiceNumber.Text).DisposeWith(ControlBindings.Value);

            // Invisible rather than Gone, so the status icon keeps its space and the row layout
            // does not shift when it is hidden.
            this.WhenAnyValue(x => x.ViewModel.RoStatusVisible)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(visible => { EstimateList_EstimateListSummaryCell_ROStatus.Visibility = visible ? ViewStates.Visible : ViewStates.Invisible; })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.ROStatus)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(rostatus => 
                    { 
                        // The status is mapped to a drawable id through GetImageResource.
                        // SetAdjustViewBounds lets the ImageView resize its bounds to keep that
                        // image's aspect ratio.
                        EstimateList_EstimateListSummaryCell_ROStatus.SetImageResource(rostatus.GetImageResource());
                        EstimateList_EstimateListSummaryCell_ROStatus.SetAdjustViewBounds(true);
                    })
                .DisposeWith(ControlBindings.Value);

            // Swaps the status icon between the lock and unlocked drawables whenever IsLocked
            // changes.
            this.WhenAnyValue(x => x.ViewModel.IsLocked)
				.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLocked => EstimateList_EstimateListSummaryCell_Status.SetImageResource(isLocked?Resource.Drawable.inspection_lock_icon:Resource.Drawable.inspection_unlocked_icon))
                .DisposeWith(ControlBindings.Value);

            // Both flags are combined into one tuple, so the two invoice views update together
            // whenever either flag changes.
            this.WhenAnyValue(x => x.ViewModel.HasInvoice, x => x.ViewModel.IsInvoicePaid)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(tuple => 
                    { 
                        // For example, HasInvoice true and IsInvoicePaid false shows only this
                        // unpaid number. If HasInvoice is false, both views are hidden but still
                        // keep their space.
                        EstimateList_EstimateListSummaryCell_InvoiceNumber.Visibility = tuple.Item1 && !tuple.Item2 ? ViewStates.Visible : ViewStates.Invisible; 
                        // Shown only when both flags are true, so at most one of the two invoice
                        // views is visible at a time.
                        EstimateList_EstimateListSummaryCell_PaidInvoiceNumber.Visibility = tuple.Item1 && tuple.Item2 ? ViewStates.Visible : ViewStates.Invisible; 
                    })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
