/*
 * Shows one project's sites as a list on Android and connects the list to a reactive view model of
 * sites. A constructor builds the view model from a project id and name. The lifecycle overrides
 * set up the options menu, and each resume reloads the data. BindControls ties view model
 * properties and commands to the widgets, and all its subscriptions go into ControlBindings.Value
 * so they are disposed together. Taps open a site, long presses confirm and then delete a site,
 * and the users button opens the site-user list or shows a notice.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.Sites;
using ValroNix.Droid.Fragments.ProjectSiteUsers;
using ValroNix.Droid.Themes;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;
using Splat;
using ValroNix.Droid.Extensions;

namespace ValroNix.Droid.Fragments.Sites
{
    public class SiteList : SupportFragmentBase<MobileCore.ViewModels.Sites.SiteList>
    {
        ListView siteList;
        ProgressBar loading;
        TextView emptySiteListMessage;
        StateButton users;
        ReactiveListAdapter<Site> siteListAdapter;

        public SiteList(int projectId, string projectName)
        {
            ViewModel = new MobileCore.ViewModels.Sites.SiteList(projectId, projectName);
        }

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, and this one
        /// leaves ViewModel unset.
        /// </summary>
        public SiteList() { }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates through the activity's MenuInflater rather than the inflater argument.
            Activity.MenuInflater.Inflate(Resource.Menu.SitesCrud, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.AddEditSite:
                    // Returning true marks the item as handled, so the base handler is skipped for
                    // it.
                    SwitchToFragment(new AddEditSite(ViewModel.ProjectId, 0));
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // FindItem returns null when the inflated menu lacks this item, so the enabled state
            // is only applied when the item is present.
            var addSiteMenu = menu.FindItem(Resource.Id.AddEditSite);
            if(addSiteMenu != null)
            {
                // Reads CanAdd each time the menu is prepared; the CanAdd subscription in
                // BindControls invalidates the menu so this runs again when it changes.
                addSiteMenu.SetEnabledWithAlpha(ViewModel.CanAdd);
            }
            base.OnPrepareOptionsMenu(menu);
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Set on every resume, before the load starts.
            HasOptionsMenu = true;

            // Runs the load on every resume, so returning from a child fragment refreshes the
            // list.
            ViewModel.LoadCommand.Execute(null);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent, so the layout root gets no layout params from the
            // container.
            var view = inflater.Inflate(Resource.Layout.SiteList, null); // pass a view group if you know what it is 

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            siteList = view.FindViewById<ListView>(Resource.Id.site_list);
            loading = view.FindViewById<ProgressBar>(Resource.Id.login_progress);
            emptySiteListMessage = view.FindViewById<TextView>(Resource.Id.empty_sites_message);
            users = view.FindViewById<StateButton>(Resource.Id.project_site_users);
            users.StylizeButtonNormal = ButtonThemes.StylizeButtonWhiteFill;
            users.StylizeButtonHighlighted = ButtonThemes.StylizeButtonOrangeFill;
            users.StylizeButtonDisabled = ButtonThemes.StylizeButtonDisabled;
            // Sets the starting state before BindControls keeps users.Enabled in step with
            // IsEnabledUsers.
            users.Enabled = ViewModel.IsEnabledUsers;
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            this.BindCommand(ViewModel, vm => vm.NavigateToProjectSiteUserListCommand, vc => vc.users)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.IsEnabledUsers, c => c.users.Enabled)
                .DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.IsHighlightedUsers, c => c.users.HighlightedState)
                .DisposeWith(ControlBindings.Value);

            // Fires on each execution of the command but only navigates when AllSites holds at
            // least one site; with zero sites nothing happens here.
            this.WhenAnyObservable(x => x.ViewModel.NavigateToProjectSiteUserListCommand)
                .Where(_ => ViewModel.AllSites.Count > 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    SwitchToFragment(new ProjectSiteUserList(ViewModel.ProjectId, null, ViewModel.ProjectName));
                })
                .DisposeWith(ControlBindings.Value);

            // The adapter is kept in a field so the click handlers below can look up the tapped
            // row's Site by position.
            siteList.Bind(siteListAdapter = new ReactiveListAdapter<Site>(ViewModel.AllSites,
                (viewModel, parent) => new SiteView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => {
                    loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.SiteCount)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(count => {
                    // With a count of 3 the empty message is hidden; with 0 it is shown.
                    emptySiteListMessage.Visibility = count > 0 ? ViewStates.Gone : ViewStates.Visible;
                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.CanAdd)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(canEdit => {
                    // The new value is ignored; invalidating makes Android call
                    // OnPrepareOptionsMenu, which reads CanAdd again.
                    Activity.InvalidateOptionsMenu();
                })
                .DisposeWith(ControlBindings.Value);

            siteList.Events().ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(args =>
                {
                    // A row with no item at that position is ignored instead of navigating.
                    var item = siteListAdapter[args.Position];
                    if (item == null)
                        return;

                    // Passes the site's ids, name and retail flag along with the project-level
                    // IsSiteManagerOrOwner flag.
                    SwitchToFragment(new SiteContainer(item.ProjectId, item.SiteId, item.Name, item.IsRetail, ViewModel.IsSiteManagerOrOwner));
                })
                .DisposeWith(ControlBindings.Value);

            siteList.Events().ItemLongClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async args =>
                {
                    var item = siteListAdapter[args.Position];
                    if (item == null)
                        return;

                    // The OK, no middle label and Cancel arguments give the dialog's buttons; the
                    // await keeps the handler waiting until the user picks one.
                    var result = await ModalAlertDialog.ShowModalAlertViewAsync(this.Activity, "Delete",
                        "Are you sure you want to delete this site?", Strings.Common_Ok, null, Strings.Common_Cancel, Colors.Orange.ToNative());

                    // Only the Middle result deletes; every other result, including dismissal,
                    // leaves the site in place.
                    if (result == SelectedModalAlertViewButton.Middle)
                    {
                        item.DeleteCommand.Execute(null);
                    }

                })
                .DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.DisplayProjectSiteRequirementCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async _ =>
                {
                    // Runs each time the view model fires this command and shows an OK-only notice
                    // that no sites exist yet.
                    var result = await ModalAlertDialog.ShowModalAlertViewAsync(this.Activity, "Sites Required",
                        "There are no sites associated with this project. Please create at least one site for this project before attempting to invite users.", Strings.Common_Ok, null, null, Colors.Orange.ToNative());

                })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
