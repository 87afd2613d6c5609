#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void

namespace ValroNix.Droid.Fragments.ProjectSiteUsers
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using AdapterViews.ProjectSiteUsers;
    using EightBot.BigBang.Droid.Enums;
    using EightBot.BigBang.Droid.Extensions;
    using EightBot.BigBang.Droid.Fragments;
    using MobileCore.ViewModels.ProjectSiteUsers;
    using MobileCore.Values;
    using EightBot.Droid.FloatLabeledEditText;
    using ReactiveUI;
    using EightBot.BigBang.Droid.Views;
    using Android.Widget;
    using EightBot.BigBang.Extensions;
    using Android.Views;
    using Android.OS;

    /// <summary>
    /// The generic argument is the view model class of the same name, so the fully qualified name
    /// tells it apart from this fragment.
    /// </summary>
    public class ProjectSiteUserList : SupportFragmentBase<MobileCore.ViewModels.ProjectSiteUsers.ProjectSiteUserList>
    {
        // --------------------------------------------------------------------------------------------
        #region Fields

        private FloatLabeledEditText SearchBar;
        private FrameLayout SearchBarFrame;
        private ImageView SearchBarClear;
        private ListView UserList;
        private ProgressBar ProgressBar;
        /// <summary>
        /// Kept as a field so the click handlers can turn a row position back into the user at that
        /// row.
        /// </summary>
        private ReactiveListAdapter<ProjectSiteUser> Adapter;
        private TextView EmptyListMessage;

        #endregion

        // --------------------------------------------------------------------------------------------
        #region Constructors

        public ProjectSiteUserList(int projectId, int? siteId = null, string projectName = null)
        {
            // The arguments go straight to the view model, which supplies the title, the ids used
            // in navigation and whether a site filter applies.
            ViewModel = new MobileCore.ViewModels.ProjectSiteUsers.ProjectSiteUserList(projectId, siteId, projectName);
        }

        /// <summary>
        /// Builds no view model here, unlike the other constructor.
        /// </summary>
        public ProjectSiteUserList() : base() { }

        #endregion

        // --------------------------------------------------------------------------------------------
        #region Overrides

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates through the activity's MenuInflater, not the inflater argument, and adds
            // the filter and add items used below.
            Activity.MenuInflater.Inflate(Resource.Menu.projectSiteUsers_list, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Filter and add are handled and return true, which ends dispatch of the item. Every
            // other id falls through to the base class.
            switch (item.ItemId)
            {
                case Resource.Id.filter:
                    ViewModel.FilterCommand.Execute(null);
                    return true;
                case Resource.Id.add:
                    ViewModel.AddProjectSiteUserCommand.Execute(null);
                    return true;
                default:
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // FindItem returns null when the menu lacks the item, hence the check. The enabled
            // state and alpha come from CanEdit at the moment the menu is prepared.
            var addButton = menu.FindItem(Resource.Id.add);
            if (addButton != null)
                addButton.SetEnabledWithAlpha(ViewModel.CanEdit);

            base.OnPrepareOptionsMenu(menu);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated with a null root, and that view is what gets returned. The
            // base call's own result is not used.
            var view = inflater.Inflate(Resource.Layout.fragment_projectSiteUsers_list, null);
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so coming back from the add or view screens reloads the list
            // through LoadCommand.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;

            ViewModel.LoadCommand.Execute(null);
        }

        #endregion

        // --------------------------------------------------------------------------------------------
        #region Binding

        protected override void SetupUserInterface(View view)
        {
            // These three controls are added to ControlReferences to be disposed with it. The
            // list, progress bar and message found below are not added.
            SearchBarFrame = view.FindViewById<FrameLayout>(Resource.Id.searchBarFrame)
                .DisposeWith(ControlReferences);

            SearchBar = view.FindViewById<FloatLabeledEditText>(Resource.Id.searchBar)
                .DisposeWith(ControlReferences);

            SearchBarClear = view.FindViewById<ImageView>(Resource.Id.searchBarIconContainer)
                .DisposeWith(ControlReferences);

            // The hint is copied once at setup and is not bound, so later changes to
            // SearchPlaceholder will not show.
            SearchBar.Hint = ViewModel.SearchPlaceholder;

            UserList = view.FindViewById<ListView>(Resource.Id.list);
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progress);
            EmptyListMessage = view.FindViewById<TextView>(Resource.Id.message);
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            // Two-way binding, so clearing the text in the clear handler below also resets
            // SearchBarFilter in the view model.
            this.Bind(ViewModel, vm => vm.SearchBarFilter, c => c.SearchBar.Text)
                .DisposeWith(ControlBindings.Value);

            // Gone rather than Invisible, so the hidden search bar takes up no layout space.
            this.WhenAnyValue(x => x.ViewModel.DisplaySearchBar)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(displaySearchBar => SearchBarFrame.Visibility = displaySearchBar ? ViewStates.Visible : ViewStates.Gone)
                .DisposeWith(ControlBindings.Value);

            SearchBarClear.Events().Click
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    if (SearchBar != null)
                        SearchBar.Text = string.Empty;
                })
                .DisposeWith(ControlBindings.Value);

            // The adapter draws from FilteredUsers and builds a ProjectSiteUserView for each row.
            // It is stored in Adapter in the same expression so the click handlers can index it.
            UserList.Bind(Adapter = new ReactiveListAdapter<ProjectSiteUser>(ViewModel.FilteredUsers, (viewModel, parent) => new ProjectSiteUserView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            UserList.Events().ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    // Reads the tapped user by position from the adapter, and ignores a null entry
                    // instead of navigating with it.
                    var selectedProjectSiteUser = Adapter[args.Position];
                    if (selectedProjectSiteUser == null) return;

                    ViewModel.NavigateToViewProjectSiteUserCommand.Execute(selectedProjectSiteUser);
                })
                .DisposeWith(ControlBindings.Value);

            UserList.Events().ItemLongClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    var selectedProjectSiteUser = Adapter[args.Position];
                    if (selectedProjectSiteUser == null) return;

                    // A long press runs the row item's own DeleteCommand and passes the item
                    // itself, not the list view model's DeleteCommand.
                    selectedProjectSiteUser.DeleteCommand.Execute(selectedProjectSiteUser);
                })
                .DisposeWith(ControlBindings.Value);

            // Asks for confirmation before deleting. The message depends on HasSiteFilter, and
            // delete runs only when the result is Right.
            this.WhenAnyObservable(c => c.ViewModel.CheckDeleteCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async user =>
                {
                    var result = await ModalAlertDialog.ShowModalAlertViewAsync(
                            Activity,
                            Strings.ProjectSiteUserList_DeleteUser,
                            ViewModel.HasSiteFilter
                                ? Strings.ProjectSiteUserList_CheckDeleteSiteUserMessage
                                : Strings.ProjectSiteUserList_CheckDeleteProjectUserMessage,
                            Strings.Common_Yes,
                            null,
                            Strings.Common_No);

                    if (result == SelectedModalAlertViewButton.Right)
                        ViewModel.DeleteCommand.Execute(user);
                })
                .DisposeWith(ControlBindings.Value);

            // DeleteCommand yields a success flag. Only false shows the network error alert, and
            // success needs no UI here because the list comes from the view model.
            this.WhenAnyObservable(c => c.ViewModel.DeleteCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async success =>
                {
                    if (!success)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(
                            Activity,
                            Strings.Alert_DeleteFailed,
                            Strings.AlertMessage_NetworkErrorCheckConnection,
                            Strings.Common_Ok);
                    }
                })
                .DisposeWith(ControlBindings.Value);

            // The add item's state is set when the menu is prepared, so the menu is prepared again
            // once the role is loaded.
            this.WhenAnyValue(x => x.ViewModel.CanEdit)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => Activity.InvalidateOptionsMenu())
                .DisposeWith(ControlBindings.Value);

            // The add screen gets the same project and site ids, so a new user is created in the
            // same scope as this list.
            this.WhenAnyObservable(vm => vm.ViewModel.NavigateToAddEditProjectSiteUserCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    SwitchToFragment(new AddEditProjectSiteUser(ViewModel.ProjectId, ViewModel.SiteId));
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vm => vm.ViewModel.NavigateToViewProjectSiteUserCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(user =>
                {
                    // The emitted value is the user passed from the item click handler above, and
                    // its AccountId picks whom to show.
                    SwitchToFragment(new ViewProjectSiteUser(ViewModel.ProjectId, user.AccountId, ViewModel.SiteId));
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(vm => vm.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Back goes through the fragment back stack and does not finish the activity.
                    FragmentManager.PopBackStack();
                })
                .DisposeWith(ControlBindings.Value);

            // The empty message shows only at a count of zero: a count of 0 gives Visible, and a
            // count of 3 gives Gone.
            this.WhenAnyValue(c => c.ViewModel.ProjectSiteUserCount)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count => EmptyListMessage.Visibility = count > 0 ? ViewStates.Gone : ViewStates.Visible)
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(c => c.ViewModel.CanEdit)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(canEdit =>
                {
                    Activity.InvalidateOptionsMenu();
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(c => c.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading =>
                {
                    // The progress bar is visible only while IsLoading is true and is removed from
                    // layout otherwise.
                    ProgressBar.Visibility = (isLoading) ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);
        }

        #endregion
    }
}
