/*
 * Lists the view model's SelectableParts with a progress bar and lets the user tick lines on and
 * off by tapping them. SetupUserInterface takes the bar and list from the inflated FragmentList
 * layout, and BindControls builds the adapter, the toggle handler and the loading binding from
 * those fields and ViewModel. A tap flips IsSelected only for lines whose TechAssigned is false.
 * Subscriptions go into ControlBindings so they are disposed together.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;

using ValroNix.Droid.AdapterViews.Invoicing;

using ValroNix.MobileCore.ViewModels.Commissions;

using ReactiveUI;
using System.Reactive.Linq;

namespace ValroNix.Droid.Fragments.Commissions
{
    public class CommissionPanelPartListFragment : SupportFragmentBase<CommissionPanelPartList>
    {
        ProgressBar _loading;
        ListView _listView;

        ReactiveListAdapter<MobileCore.ViewModels.Estimates.SelectableEstimateItemRepairOperation> _listAdapter;

        /// <summary>
        /// Android re-creates fragments through the parameterless constructor, which leaves
        /// ViewModel unset, so it must be assigned before BindControls reads SelectableParts.
        /// </summary>
        public CommissionPanelPartListFragment(CommissionPanelPartList viewModel)
        {
            ViewModel = viewModel;
        }

        public CommissionPanelPartListFragment()
        {
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root, so the container's layout params are not applied.
            View view = inflater.Inflate(Resource.Layout.FragmentList, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Up navigation and the options menu are set again on every resume.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        protected override void SetupUserInterface(View view)
        {
            _loading = view.FindViewById<ProgressBar>(Resource.Id.loading);
            _listView = view.FindViewById<ListView>(Resource.Id.listView);
        }

        protected override void BindControls()
        {
            // Rows are drawn with InvoicePanelView, and the adapter is kept in a field so taps can
            // be mapped back to their item.
            _listView.Bind((_listAdapter = new ReactiveListAdapter
                                            <MobileCore.ViewModels.Estimates.
                                             SelectableEstimateItemRepairOperation
                                            >(ViewModel.SelectableParts,
                                            (viewModel, parent) => new InvoicePanelView(viewModel, Activity,
                                                                                        parent))))
                                            .DisposeWith(ControlBindings);



            _listView.Events().ItemClick.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
            {
                var item = _listAdapter[args.Position];
                // Only toggle if no technician has been assigned to this line.
                if (item?.EstimateItemRo?.TechAssigned == false)
                {
                    // For example, an unselected line with TechAssigned false becomes selected; a
                    // line with TechAssigned true, or with a null EstimateItemRo (the comparison
                    // is then null == false, which is false), is left unchanged.
                    item.IsSelected = !item.IsSelected;
                }
            }).DisposeWith(ControlBindings);

            this.WhenAnyValue(vc => vc.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
             {
                 // Gone rather than Invisible, so the bar takes no space once loading ends.
                 _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
             }).DisposeWith(ControlBindings);
        }
    }
}
