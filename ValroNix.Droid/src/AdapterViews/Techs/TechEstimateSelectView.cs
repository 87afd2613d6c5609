/*
 * Renders one selectable estimate summary as an Android list row. The constructor inflates the
 * cell layout through the base class, stores the wrapper view model, then ties the row's text
 * views, status icons and checkbox to properties of the wrapped summary. Every subscription is
 * added to ControlBindings.Value so all of them are disposed together. Selection runs both ways:
 * IsSelected drives the checkbox, and a checkbox click writes the checked state back.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using ReactiveUI;
using EightBot.BigBang.Droid.AdapterViews;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Droid.Helpers;
using ValroNix.Droid.Extensions;
using ValroNix.Models;


namespace ValroNix.Droid.AdapterViews.Techs
{
    /// <summary>
    /// The generic wrapper carries the selection flag, and its inner ViewModel holds the summary
    /// data the row displays.
    /// </summary>
    public class TechEstimateSelectView : AdapterViewBase<SelectableViewModel<EstimateListSummary>>
    {
        private TextView Techs_EstimateSelectCell_Vehicle
        { get; set; }
        
        private TextView Techs_EstimateSelectCell_PrimaryContact
        { get; set; }
        
        private TextView Techs_EstimateSelectCell_ProjectSite
        { get; set; }
        
        private TextView Techs_EstimateSelectCell_TotalPrice
        { get; set; }
        
        private TextView Techs_EstimateSelectCell_Supplement
        { get; set; }
        
        private ImageView Techs_EstimateSelectCell_Status
        { get; set; }

        private ImageView Techs_EstimateSelectCell_ROStatus
        { get; set; }
        
        private ImageView Techs_EstimateSelectCell_InvoiceStatus
        { get; set; }
        
        private ImageView Techs_EstimateSelectCell_InvoiceStatusPaid
        { get; set; }
        
        private CheckBox Techs_EstimateSelectCell_CheckBox
        { get; set; }


        public TechEstimateSelectView(SelectableViewModel<EstimateListSummary> viewModel, Context context, ViewGroup parent)
            : base(context, Resource.Layout.TechEstimateSelectCell, parent, false, true)
        {
            // This is assigned before any binding is built, so the first values that WhenAnyValue
            // and OneWayBind emit come from this row's summary.
            this.ViewModel = viewModel;

            
            this.OneWayBind(this.ViewModel, vm => vm.ViewModel.FormattedVehicleName, vc => vc.Techs_EstimateSelectCell_Vehicle.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.ViewModel.FormattedPrimaryContactName, vc => vc.Techs_EstimateSelectCell_PrimaryContact.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.ViewModel.FormattedProjectSiteName, vc => vc.Techs_EstimateSelectCell_ProjectSite.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.ViewModel.FormattedTotalPriceWithTax, vc => vc.Techs_EstimateSelectCell_TotalPrice.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.ViewModel.FormattedSupplementDisplay, vc => vc.Techs_EstimateSelectCell_Supplement.Text).DisposeWith(ControlBindings.Value);

            // Invisible, not Gone, keeps the icon's layout space, so the other views do not shift
            // when the repair order status is hidden.
            this.WhenAnyValue(x => x.ViewModel.ViewModel.RoStatusVisible)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(visible => Techs_EstimateSelectCell_ROStatus.Visibility = visible ? ViewStates.Visible : ViewStates.Invisible)
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.ViewModel.ROStatus)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(rostatus => {
                    Techs_EstimateSelectCell_ROStatus.SetImageResource(rostatus.GetImageResource());
                    // Adjusting view bounds lets the ImageView keep the aspect ratio of whichever
                    // status drawable was just set.
                    this.Techs_EstimateSelectCell_ROStatus.SetAdjustViewBounds(true);
                })
                .DisposeWith(ControlBindings.Value);

            // A locked estimate shows the lock icon; any other value shows the unlocked icon.
            this.WhenAnyValue(x => x.ViewModel.ViewModel.IsLocked)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLocked => this.Techs_EstimateSelectCell_Status.SetImageResource(isLocked ? Resource.Drawable.lock_icon : Resource.Drawable.unlocked_icon))
                .DisposeWith(ControlBindings.Value);

            // Both flags arrive as one tuple whenever either changes. HasInvoice true with
            // IsInvoicePaid false shows only the unpaid icon, both true shows only the paid icon,
            // and HasInvoice false hides both icons.
            var hasInvoiceAndIsPaid =
            this.WhenAnyValue(x => x.ViewModel.ViewModel.HasInvoice, x => x.ViewModel.ViewModel.IsInvoicePaid)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(tuple =>
                {
                    this.Techs_EstimateSelectCell_InvoiceStatus.Visibility = (tuple.Item1 && !tuple.Item2) ? ViewStates.Visible : ViewStates.Invisible;
                    this.Techs_EstimateSelectCell_InvoiceStatusPaid.Visibility = (tuple.Item1 && tuple.Item2) ? ViewStates.Visible : ViewStates.Invisible;
                })
                .DisposeWith(ControlBindings.Value);

            // This is the view model to checkbox half of the selection link; the click
            // subscription below supplies the reverse.
            this.OneWayBind(this.ViewModel, x => x.IsSelected, x => x.Techs_EstimateSelectCell_CheckBox.Checked).DisposeWith(ControlBindings.Value);

            // Android toggles a CheckBox before raising Click, so Checked already holds the new
            // state. Writing it to IsSelected then echoes the same value back through the binding
            // above, which ends the loop.
            this.Techs_EstimateSelectCell_CheckBox.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => this.ViewModel.IsSelected = this.Techs_EstimateSelectCell_CheckBox.Checked)
                .DisposeWith(ControlBindings.Value);
        }
    }
}
