/*
 * Shows the estimates of one quote as a selectable list and leads on to the commission list of the
 * chosen estimate. The quote id comes either from the constructor or, when the fragment is
 * recreated without a view model, from its Arguments. OnCreate then starts LoadCommand, and
 * BindControls turns the view model's command results into navigation and its loading state into
 * what is visible. The Next menu item is enabled only while estimates are loaded, and it is
 * checked again each time the menu is invalidated after a load.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.Droid.Fragments.Commissions;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using ReactiveUI.Events;
using SelectEstimateListViewModel = ValroNix.MobileCore.ViewModels.Invoicing.SelectEstimateList;
using SelectableEstimateViewModel = ValroNix.MobileCore.ViewModels.Estimates.SelectableEstimate;

namespace ValroNix.Droid.Fragments.Invoicing
{
    public class SelectEstimateList : SupportFragmentBase<SelectEstimateListViewModel>
    {
        ProgressBar _progressBar;
        ListView _listView;
        TextView _emptyListViewBackground;

        /// <summary>
        /// Created in BindControls over ViewModel.Estimates, with each row built as a
        /// SelectableEstimateView.
        /// </summary>
        ReactiveListAdapter<SelectableEstimateViewModel> _listAdapter;

        public SelectEstimateList(int quoteId)
        {
            // The quote id goes both into the view model and into Arguments, so the instance can
            // rebuild its view model later from the saved id.
            ViewModel = new SelectEstimateListViewModel(quoteId);
            Arguments = new Bundle();
            Arguments.PutInt(QuoteIdKey, quoteId);
        }

        const string QuoteIdKey = "quoteId";

        /// <summary>
        /// Used when Android recreates the fragment. ViewModel stays null until OnCreate reads the
        /// quote id back from Arguments.
        /// </summary>
        public SelectEstimateList()
        {
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Only adds the item. Whether it is enabled is decided in OnPrepareOptionsMenu.
            Activity.MenuInflater.Inflate(Resource.Menu.buttonNext, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            IMenuItem nextMenuItem = menu.FindItem(Resource.Id.next);

            // The null check skips menus that lack the next item. With zero estimates the item is
            // disabled, and with one or more it is enabled.
            if (nextMenuItem != null)
            {
                nextMenuItem.SetEnabledWithAlpha(ViewModel.EstimateCount > 0);
            }

            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.next:
                    // Only runs the command. BindControls observes its result and turns it into
                    // navigation.
                    ViewModel.NextCommand.Execute(null);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.ListView, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The view model is rebuilt only for a recreated instance that has none, using the id
            // stored under QuoteIdKey. The load that follows runs on every OnCreate.
            if (ViewModel == null && Arguments != null)
                ViewModel = new SelectEstimateListViewModel(Arguments.GetInt(QuoteIdKey));

            base.OnCreate(savedInstanceState);

            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Set on each resume so that the options menu callbacks above take part.
            HasOptionsMenu = true;
        }

        protected override void SetupUserInterface(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            _listView = view.FindViewById<ListView>(Resource.Id.listView);
            _emptyListViewBackground = view.FindViewById<TextView>(Resource.Id.emptyListViewBackGround);
        }

        protected override void BindControls()
        {
            _listView.Bind(_listAdapter = new ReactiveListAdapter<SelectableEstimateViewModel>(
                ViewModel.Estimates,
                (viewModel, parent) => new SelectableEstimateView(viewModel, Activity, parent)));

            // Each binding is added to ControlBindings, so they are all disposed together.
            this.OneWayBind(ViewModel, vm => vm.Title, f => f.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            // LoadCommand yields a success flag; a false result shows a network alert but leaves
            // the list as it is. The menu is prepared again, so Next goes by the loaded count.
            this.WhenAnyObservable(frag => frag.ViewModel.LoadCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    Activity.InvalidateOptionsMenu();
                    if (!success)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_LoadFailed, Strings.AlertMessage_NetworkErrorCheckConnection, Strings.Common_Ok);
                    }
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(frag => frag.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => FragmentManager.PopBackStack()).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(frag => frag.ViewModel.NavigateToCommissionListCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(estimateId => SwitchToFragment(new CommissionList(estimateId))).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(frag => frag.ViewModel.NextCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => ViewModel.NavigateToCommissionListCommand.Execute(ViewModel.Estimates.First(x => x.IsSelected).Estimate.EstimateId)).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(frag => frag.ViewModel.IsLoading, frag => frag.ViewModel.EstimateCount, (IsLoading, EstimateCount) => new { IsLoading, EstimateCount }).
                ObserveOn(RxApp.MainThreadScheduler).
                Subscribe(x =>
                {
                    // The empty message is shown only once loading has finished with no estimates.
                    // For example, IsLoading true with count 0 gives Invisible, and false with 0
                    // gives Visible. Invisible rather than Gone keeps its layout space.
                    _emptyListViewBackground.Visibility = !x.IsLoading && x.EstimateCount == 0 ? ViewStates.Visible : ViewStates.Invisible;
            }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(frag => frag.ViewModel.IsLoading).
                ObserveOn(RxApp.MainThreadScheduler).
                Subscribe(isLoading =>
                {
                    // Unlike the empty message, the spinner is removed from layout (Gone) when not
                    // loading.
                    _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
