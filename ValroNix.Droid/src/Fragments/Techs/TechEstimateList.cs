/*
 * Shows a searchable list of estimates for tech assignment and hands each tapped estimate to its
 * own view model. The constructor creates the view model, OnCreateView inflates the layout,
 * SetupUserInterface looks up the progress bar, instructions, search field and list, and
 * BindControls wires them to the view model. BindControls reads the fields that SetupUserInterface
 * fills, so it has to run after SetupUserInterface. Each OnStart runs the load command, and the
 * search text and the view model's Filter stay bound both ways. When the view model's navigation
 * command emits an estimate id, the fragment switches to a tech account list for that estimate.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.Droid.AdapterViews.Estimates;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Fragment = Android.Support.V4.App.Fragment;

namespace ValroNix.Droid.Fragments.Techs
{
    public class TechEstimateList : SupportFragmentBase<MobileCore.ViewModels.Techs.TechEstimateList>
    {
        //************************************
        // Private Fields
        //************************************

        private ProgressBar                    _progressBar;
        private TextView                       _instructions;
        private FloatLabeledEditText           _searchBar;
        private ListView                       _listView;
        /// <summary>
        /// Kept as a field so the click handler can map a tapped row position back to the estimate
        /// view model shown in that row.
        /// </summary>
        private ReactiveListAdapter<MobileCore.ViewModels.Estimates.Estimate> _listAdapter;

        //************************************
        // Constructor
        //************************************

        public TechEstimateList()
            : base()
        {
            // Created here, so a fragment made through this parameterless constructor has a view
            // model before any binding reads it.
            ViewModel = new MobileCore.ViewModels.Techs.TechEstimateList();
        }

        //************************************
        // Lifecycle - public methods
        //************************************

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a parent, so the view is not attached here; the fragment machinery
            // attaches the returned view.
            var view = inflater.Inflate(Resource.Layout.Tech_EstimateList, null);

            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs on every start, not only the first, so coming back to this screen reloads the
            // estimates.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
        }

        //************************************
        // Setup code
        //************************************

        protected override void SetupUserInterface(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.TechEstimateListProgress);
            _instructions = view.FindViewById<TextView>(Resource.Id.TechEstimateListInstructions);
            _instructions.Text = "Select the estimates for which you would like to assign Techs.";
            _searchBar = view.FindViewById<FloatLabeledEditText>(Resource.Id.TechEstimateListSearchEntry);
            _listView = view.FindViewById<ListView>(Resource.Id.TechEstimateListListview);
        }

        protected override void BindControls()
        {
            // this
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            // vm
            this.Bind(ViewModel, vm => vm.Filter, vc => vc._searchBar.Text)
                .DisposeWith(ControlBindings.Value);

            // list
            _listView.Bind(_listAdapter = new ReactiveListAdapter<MobileCore.ViewModels.Estimates.Estimate>(ViewModel.FilteredEstimates,
                    (viewModel, parent) => new SimpleEstimateView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            // Row taps arrive as positions, and each position is looked up in the adapter; the
            // null-conditional call skips a position that has no item.
            _listView
                .Events()
                .ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    var item = _listAdapter[args.Position];
                    item?.AcceptCommand.Execute(null);
                })
                .DisposeWith(ControlBindings.Value);

            // vc to vm
            this.WhenAnyObservable(vc => vc.ViewModel.NavigateToTechAccountListCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(estimateId =>
                {
                    // The value the command emits is used as the estimate id passed to the next
                    // fragment.
                    SwitchToFragment(new TechAccountList(estimateId));
                })
                .DisposeWith(ControlBindings.Value);

            // vm to vc
            this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // Gone rather than Invisible, so the bar takes no layout space while nothing
                    // is loading; the main-thread scheduler above keeps this view change on the UI
                    // thread.
                    _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
