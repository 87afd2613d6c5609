/*
 * Shows the view model's Panels in a list with a progress bar, and runs a panel's
 * SelectPanelCommand when its row is tapped. SetupUserInterface takes the bar and list from the
 * inflated FragmentList layout, and BindControls uses those fields and ViewModel to build the
 * adapter, the click handler and the loading binding. Each subscription goes into ControlBindings
 * so they are disposed together.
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

using ValroNix.Droid.AdapterViews.Commissions;

using ValroNix.MobileCore.ViewModels.Commissions;

using ReactiveUI;
using System.Reactive.Linq;

namespace ValroNix.Droid.Fragments.Commissions
{
    public class CommissionPanelListFragment : SupportFragmentBase<CommissionPanelList>
    {
        ProgressBar _loading;
        ListView _listView;

        ReactiveListAdapter<Panel> _listAdapter;

        /// <summary>
        /// Android re-creates fragments through the parameterless constructor, which leaves
        /// ViewModel unset, so it must be assigned before BindControls reads ViewModel.Panels.
        /// </summary>
        public CommissionPanelListFragment(CommissionPanelList viewModel)
        {
            ViewModel = viewModel;
        }

        public CommissionPanelListFragment()
        {
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root, so the container's layout params are not applied to the
            // returned view.
            View view = inflater.Inflate(Resource.Layout.FragmentList, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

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
            // The adapter is kept in a field so the click handler can map a row position back to
            // its Panel; each row is a CommissionPanelView.
            _listView.Bind((_listAdapter = new ReactiveListAdapter<Panel>(ViewModel.Panels, (viewModel, parent) => new CommissionPanelView(viewModel, Activity, parent))))
                                            .DisposeWith(ControlBindings);

            _listView.Events().ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
            {
                var item = _listAdapter[args.Position];
                // The null-conditional skips a position that yields no item.
                item?.SelectPanelCommand.Execute(null);
            })
                .DisposeWith(ControlBindings);

            this.WhenAnyValue(vc => vc.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
            {
                // Gone rather than Invisible, so the bar takes no space once loading ends.
                _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            }).DisposeWith(ControlBindings);
        }
    }
}
