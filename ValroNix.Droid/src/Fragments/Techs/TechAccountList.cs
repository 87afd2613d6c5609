/*
 * Shows an Android screen where the user checks which techs worked on an estimate's vehicle.
 * Loading, saving and navigation are handled by a view model built from the estimate id. The id is
 * kept in the fragment arguments so the view model can be rebuilt after the system recreates the
 * fragment. OnStart runs the load command, and the Next menu item runs the save command.
 * BindControls ties the list, the progress bar, the title and the Next item's enabled state to the
 * view model. It also reacts to the save and navigation commands with an alert, a back-stack pop
 * or a switch to the commission list.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using ValroNix.Droid.AdapterViews.Techs;
using ValroNix.Droid.Fragments.Commissions;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Commissions;
using EightBot.BigBang.Extensions;

namespace ValroNix.Droid.Fragments.Techs
{
    public class TechAccountList : SupportFragmentBase<MobileCore.ViewModels.Techs.TechAccountList>
    {
        private IMenuItem _next;

        private ProgressBar _progressBar;

        private TextView _instructions;

        private ListView _listView;
        private ReactiveListAdapter<SelectableViewModel<EstimateTech>> _listAdapter;

        /// <summary>
        /// Argument key for the estimate id; the constructor writes it and OnCreate reads it back,
        /// so both must use this same key.
        /// </summary>
        private const string EstimateIdKey = "estimateId";

        public TechAccountList(int estimateId)
        {
            // This constructor creates a view model. The parameterless one leaves ViewModel unset,
            // and OnCreate rebuilds it from the arguments when the system recreates the fragment.
            ViewModel = new MobileCore.ViewModels.Techs.TechAccountList(estimateId);
            var args = new Bundle();
            args.PutInt(EstimateIdKey, estimateId);
            Arguments = args;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Builds a view model only when none exists, so one created by the id constructor is
            // kept; a fragment without the key keeps a null ViewModel.
            if (ViewModel == null && Arguments != null && Arguments.ContainsKey(EstimateIdKey))
            {
                ViewModel = new MobileCore.ViewModels.Techs.TechAccountList(Arguments.GetInt(EstimateIdKey));
            }
        }

        public TechAccountList()
        {
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            Activity.MenuInflater.Inflate(Resource.Menu.next, menu);
            _next = menu.FindItem(Resource.Id.menu_next);
            // Next starts disabled; the selection-count subscription in BindControls enables it
            // once at least one tech is checked.
            _next.SetEnabledWithAlpha(false);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_next:
                    // This only starts the save; its success or failure result is handled by the
                    // SaveCommand subscription in BindControls.
                    ViewModel.SaveCommand.Execute(null);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated with no parent, so the root's layout parameters are not
            // resolved against the container.
            var view = inflater.Inflate(Resource.Layout.TechAccountList, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Load runs on every start, so coming back to this fragment from the back stack
            // reloads the tech list.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Requesting the options menu makes the system call OnCreateOptionsMenu, which creates
            // the Next item and disables it.
            HasOptionsMenu = true;
        }

        protected override void SetupUserInterface(View view)
        {
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.Loading_ProgressBar);
            _instructions = view.FindViewById<TextView>(Resource.Id.TechAccountList_InstructionsTextView);
            _instructions.Text = "Select the Techs who worked on this vehicle (check to include)";
            _listView = view.FindViewById<ListView>(Resource.Id.TechAccountList_ListView);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            // The adapter reads the filtered selectable collection and builds one
            // SelectableTechView per item; this binding is disposed together with the other
            // control bindings.
            _listView.Bind(_listAdapter = new ReactiveListAdapter<SelectableViewModel<EstimateTech>>(ViewModel.SelectableFilteredTechAccounts, (viewModel,parent) => new SelectableTechView(viewModel, Activity, parent))).DisposeWith(ControlBindings.Value);

            // The save command emits a boolean; only false shows the modal network-error alert,
            // and true does nothing here.
            this.WhenAnyObservable(vc => vc.ViewModel.SaveCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    if (!success)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_SaveFailed, Strings.AlertMessage_NetworkErrorCheckConnection, Strings.Common_Ok);
                    }
                }).DisposeWith(ControlBindings.Value);

            // Example: checking two techs emits 2 and enables Next; unchecking both emits 0 and
            // disables it again.
            this.WhenAnyObservable(vc => vc.ViewModel.SelectedTechAccounts.CountChanged)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count =>
                {
                    _next.SetEnabledWithAlpha(count > 0);
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    FragmentManager.PopBackStack();
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vc => vc.ViewModel.NavigateToTechCommissionListCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // The estimate id is passed on so the commission list works on the same
                    // estimate.
                    SwitchToFragment(new Commissions.CommissionList(ViewModel.EstimateId));
                }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(vc => vc.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // Gone rather than Invisible, so the hidden bar takes no layout space.
                    _progressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                }).DisposeWith(ControlBindings.Value);
        }
    }
}
