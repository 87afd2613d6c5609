/*
 * Shows a searchable list of accounts for a search view model and reacts to taps and view-model
 * state. The constructor that takes an account builds the view model; the parameterless one leaves
 * it unset. BindControls links the search text both ways to the view-model filter and feeds
 * DisplayedUsers through an adapter that builds one row per account. It also runs a tapped
 * account's AcceptCommand, pops the back stack when NavigateBackCommand emits, and toggles the
 * empty message and progress bar. Every binding and subscription is disposed with
 * ControlBindings.Value.
 */
using System;
using System.Reactive.Linq;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.Projects;
using ValroNix.Droid.Extensions;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Projects;
using ReactiveUI;
using ReactiveUI.Events;

namespace ValroNix.Droid.Fragments.Projects
{
    public class SearchRentarelUsers : SupportFragmentBase<MobileCore.ViewModels.Projects.SearchRentarelUsers>
    {
        public SearchRentarelUsers(Account selectedUser)
        {
            // The selected account goes to the view model, so this constructor must be used for
            // ViewModel to be set.
            ViewModel = new MobileCore.ViewModels.Projects.SearchRentarelUsers(selectedUser);
        }

        public SearchRentarelUsers() {}

        private EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText SearchBar;
        private ListView UserList;
        private ProgressBar ProgressBar;
        private ReactiveListAdapter<Account> Adapter;
        private TextView EmptyListMessage;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // With a null root, the layout_ attributes on the layout's root element are not
            // applied from the container.
            var view = inflater.Inflate(Resource.Layout.SearchRentarelUsers, null);
            // The base result is ignored; the view inflated above is what gets returned.
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Set on every resume, so the up arrow comes back after returning from another screen.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        protected override void SetupUserInterface(View view)
        {
            SearchBar = view.FindViewById<EightBot.Droid.FloatLabeledEditText.FloatLabeledEditText>(Resource.Id.txt_search_bar);
            // Scaled-pixel units make the text follow the user's font-size setting.
            SearchBar.SetTextSize(Android.Util.ComplexUnitType.Sp, 16f);
            UserList = view.FindViewById<ListView>(Resource.Id.lv_user_results);
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.pb_loading_indicator);
            EmptyListMessage = view.FindViewById<TextView>(Resource.Id.tv_no_results);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.SearchPlaceholder, c => c.SearchBar.Hint)
                .DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.SearchBarFilter, c => c.SearchBar.Text)
                .DisposeWith(ControlBindings.Value);
            // The adapter is stored in a field because the click handler looks up the tapped item
            // by position.
            UserList.Bind(Adapter = new ReactiveListAdapter<Account>(ViewModel.DisplayedUsers, CreateFilterResultView))
                .DisposeWith(ControlBindings.Value);

            UserList.Events().ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args => {
                    var item = Adapter[args.Position];
                    // A null item at that position is skipped; the command receives a null
                    // parameter.
                    item?.AcceptCommand.Execute(null);
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(p =>
                {
                    // Any emission pops the top back-stack entry; the emitted value is unused.
                    this.FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(vc => vc.ViewModel.UserResultsCount)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count =>
                {
                    // A count of 0 shows the no-results message, and a count of 3 hides it.
                    EmptyListMessage.Visibility = count > 0 
                        ? ViewStates.Gone : ViewStates.Visible;
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(vm => vm.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);
        }

        private View CreateFilterResultView(Account viewModel, ViewGroup parent)
        {
            // Each row wraps one account, using the activity as its context.
            return new RentarelUserView(viewModel, Activity, parent);
        }
    }
}
