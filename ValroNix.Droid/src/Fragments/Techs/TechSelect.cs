/*
 * Lets the user pick one tech account from a searchable list and then moves on to choosing
 * estimates for that tech. It follows the same pattern as the estimate list screen: the
 * constructor creates the view model, SetupUserInterface finds the views that BindControls later
 * binds, the search text and Filter are bound both ways, and the filtered accounts feed the list
 * adapter. Unlike that screen, loading runs in OnResume, and each load result is watched so that a
 * failed load shows a network error alert. When the view model's navigation command emits a tech
 * account, the fragment switches to estimate selection for that account.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.Droid.AdapterViews.Techs;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Fragment = Android.Support.V4.App.Fragment;

namespace ValroNix.Droid.Fragments.Techs
{
    public class TechSelect : SupportFragmentBase<MobileCore.ViewModels.Techs.TechSelect>
    {
        //************************************
        // Private Fields
        //************************************

        private ProgressBar                    _progressBar;
        private TextView                       _instructions;
        private FloatLabeledEditText           _searchBar;
        private ListView                       _listView;
        /// <summary>
        /// Holds the adapter so the click handler can turn a row position into the account view
        /// model behind that row.
        /// </summary>
        private ReactiveListAdapter<MobileCore.ViewModels.Account> _listAdapter;

        //************************************
        // Constructor
        //************************************

        public TechSelect()
            : base()
        {
            // Set in the constructor so the view model exists before OnCreateView runs and before
            // the bindings touch it.
            ViewModel = new MobileCore.ViewModels.Techs.TechSelect();
        }

        //************************************
        // Lifecycle - public methods
        //************************************

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // No parent is given, so the layout is inflated detached and only returned for the
            // fragment to attach.
            var view = inflater.Inflate(Resource.Layout.Tech_Select, null);

            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;

            // Executed on every resume, after the action bar setup, so each return to the screen
            // fetches the tech accounts again.
            ViewModel.LoadCommand.Execute(null);
        }

        //************************************
        // Setup code
        //************************************

        protected override void SetupUserInterface(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.TechSelectProgress);
            _instructions = view.FindViewById<TextView>(Resource.Id.TechSelectInstructions);
            _instructions.Text = "Select the Tech to Assign";
            _searchBar = view.FindViewById<FloatLabeledEditText>(Resource.Id.TechSelectSearchEntry);
            _listView = view.FindViewById<ListView>(Resource.Id.TechSelectListview);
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
            _listView.Bind(_listAdapter = new ReactiveListAdapter<MobileCore.ViewModels.Account>(ViewModel.FilteredTechAccounts,
                    (viewModel, parent) => new TechSelectView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            // A tap executes the tapped account's AcceptCommand; if the adapter has no item at
            // that position, nothing runs.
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

            // vc
            this.WhenAnyObservable(vc => vc.ViewModel.LoadCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    // Only a result equal to false shows the modal alert with the load-failed
                    // title and network message; any other result leaves the screen as it is.
                    if (success == false)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_LoadFailed, Strings.AlertMessage_NetworkErrorCheckConnection, Strings.Common_Ok);
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // vc to vm
            this.WhenAnyObservable(vc => vc.ViewModel.NavigateToSelectEstimatesCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(techAccount =>
                {
                    // The emitted value is the selected tech account, which is handed to the
                    // estimate selection fragment this opens.
                    SwitchToFragment(new TechEstimateSelect(techAccount));
                })
                .DisposeWith(ControlBindings.Value);

            // vm to vc
            this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // Marshalled to the main thread above because Android views may only be
                    // changed from the UI thread; Gone hides the bar and frees its space while
                    // nothing loads.
                    _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
