/*
 * Builds Android list rows for estimates. OpenEstimateView shows one group's title and fills a
 * nested ListView with one EstimateView per estimate. EstimateView binds a single estimate's text
 * fields, RO icon and lock icon, and EstimateHeaderView shows a group title with its total price.
 * Each constructor stores the view model first, then creates bindings and subscriptions that read
 * it. Every binding is passed to ControlBindings.Value through DisposeWith, so they all share that
 * one lifetime.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;

using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.AdapterViews;
using ValroNix.Droid.Extensions;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using Android.Content;

namespace ValroNix.Droid.AdapterViews.Estimates
{
    /// <summary>
    /// Row for one estimate group; clicking an inner item runs that estimate's AcceptCommand.
    /// </summary>
    public class OpenEstimateView : AdapterViewBase<GroupedViewModelBase<ValroNix.MobileCore.ViewModels.Estimates.Estimate>>
    {
        private TextView estimate_groupTitle { get; set; }

        private ListView EstimateList_group { get; set; }

        public OpenEstimateView(GroupedViewModelBase<ValroNix.MobileCore.ViewModels.Estimates.Estimate> viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.estimate_list_open, parent, false)
        {
            // Must be set before the bindings below, which read this.ViewModel and its Items.
            this.ViewModel = viewModel;
            this.OneWayBind(this.ViewModel, vm => vm.GroupTitle, c => c.estimate_groupTitle.Text).DisposeWith(ControlBindings.Value);

            // The adapter builds an EstimateView for each item in Items, passing along this view's
            // context and the inner list as parent.
            this.EstimateList_group.Bind(new ReactiveListAdapter<ValroNix.MobileCore.ViewModels.Estimates.Estimate>(this.ViewModel.Items, (estimateViewModel, estimateParent) => new EstimateView(estimateViewModel, ctx, estimateParent))).DisposeWith(ControlBindings.Value);
            // Clicks are observed on the main-thread scheduler, so the command is started from the
            // UI thread.
            this.EstimateList_group.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
            {
                // The clicked row position indexes straight into Items, so the adapter's order
                // must match Items' order; a null entry is ignored.
                var estimate = this.ViewModel.Items.ElementAt(args.Position);
                if (estimate != null)
                    estimate.AcceptCommand.Execute(null);
            }).DisposeWith(ControlBindings.Value);
        }
    }

    public class EstimateView : AdapterViewBase<ValroNix.MobileCore.ViewModels.Estimates.Estimate>
    {
        private TextView estimate_model { get; set; }

        private TextView estimate_contact_name { get; set; }

        private TextView estimate_cell_price { get; set; }

        private ImageView estimate_cell_ro { get; set; }

        private ImageView estimate_cell_lock { get; set; }

        private TextView estimate_cell_status { get; set; }

        private TextView estimate_cell_projectSite { get; set; }

        public EstimateView(ValroNix.MobileCore.ViewModels.Estimates.Estimate viewModel, Context ctx, ViewGroup parent) : base(ctx, Resource.Layout.estimates_view, parent, false)
        {
            this.ViewModel = viewModel;

            // Read once here rather than bound, so later changes to MoreVisible do not update it;
            // Invisible hides the icon but keeps its space in the layout.
            this.estimate_cell_ro.Visibility = viewModel.MoreVisible ? ViewStates.Visible : ViewStates.Invisible;

            this.OneWayBind(this.ViewModel, vm => vm.VehicleDescriptionFormatted, c => c.estimate_model.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.PrimaryContactNameFormatted, c => c.estimate_contact_name.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.TotalPriceWithTaxFormatted, c => c.estimate_cell_price.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.StatusFormatted, c => c.estimate_cell_status.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.ProjectSiteFormatted, c => c.estimate_cell_projectSite.Text).DisposeWith(ControlBindings.Value);

            // Reruns on each ROStatus change, mapping the status to a drawable through
            // GetImageResource and letting the image view adjust its bounds to that drawable.
            this.WhenAnyValue(x => x.ViewModel.ROStatus)
                .Subscribe(rostatus =>
                {
                    estimate_cell_ro.SetImageResource(rostatus.GetImageResource());
                    estimate_cell_ro.SetAdjustViewBounds(true);
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLocked)
                .Subscribe(isLocked => {
                    // Only a value of true shows the locked icon; every other value shows the
                    // unlocked one.
                    if (isLocked == true)
                    {
                        estimate_cell_lock.SetImageResource(Resource.Drawable.lock_locked);
                    }
                    else
                    {
                        estimate_cell_lock.SetImageResource(Resource.Drawable.lock_unlocked);
                    }
                })
                .DisposeWith(ControlBindings.Value);
        }
    }

    /// <summary>
    /// Group header with a title and formatted price total; it inflates the same estimate_list_open
    /// layout that OpenEstimateView uses.
    /// </summary>
    public class EstimateHeaderView : AdapterViewBase<GroupedEstimatesViewModel>
    {
        private TextView estimate_groupTitle { get; set; }

        private TextView estimate_groupPriceTotal { get; set; }

        public EstimateHeaderView(ValroNix.MobileCore.ViewModels.Estimates.GroupedEstimatesViewModel viewModel, Android.Content.Context ctx, Android.Views.ViewGroup parent) : base(ctx, ValroNix.Droid.Resource.Layout.estimate_list_open, parent, false)
        {
            this.ViewModel = viewModel;

            this.OneWayBind(this.ViewModel, vm => vm.GroupTitle, c => c.estimate_groupTitle.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(this.ViewModel, vm => vm.GroupTotalPriceFormatted, c => c.estimate_groupPriceTotal.Text).DisposeWith(ControlBindings.Value);
        }
    }
}
