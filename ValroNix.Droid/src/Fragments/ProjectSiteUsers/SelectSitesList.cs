/*
 * Lets the user tick which sites an invite covers while adding or editing a project site user. Its
 * view model is built from the parent and an optional role. A click toggles a row through that
 * item's own command, and the Done menu item runs DoneCommand. The back button is held until
 * ValidateAndMap succeeds. When NavigateBackCommand fires, the parent's SitesSelectedCommand runs
 * before the fragment pops itself from the back stack.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Enums;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ReactiveUI;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;
using ValroNix.Droid.AdapterViews.ProjectSiteUsers;
using ValroNix.Models;

namespace ValroNix.Droid.Fragments.ProjectSiteUsers
{
    public class SelectSitesList : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<MobileCore.ViewModels.ProjectSiteUsers.SelectSitesList>
    {
        /// <summary>
        /// The role may be null and is passed unchanged to the view model.
        /// </summary>
        public SelectSitesList(MobileCore.ViewModels.ProjectSiteUsers.AddEditProjectSiteUser parent, ProjectSiteRoleType? role) : base()
        {
            ViewModel = new MobileCore.ViewModels.ProjectSiteUsers.SelectSitesList(parent, role);
        }

        /// <summary>
        /// Android needs this constructor to re-create the fragment. No ViewModel is set here.
        /// </summary>
        public SelectSitesList() : base()
        {
        }

        private ProgressBar ProgressBar;
        private ListView SiteList;
        private ReactiveListAdapter<SiteAccountInvite> Adapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.AvailableSitesForInviteListPage, null);
            base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;

            // This reloads the available sites on every resume, including a return from another
            // screen.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // This adds the Done action, which OnOptionsItemSelected handles.
            Activity.MenuInflater.Inflate(Resource.Menu.DoneMenu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.doneMenuItem:
                    // Done is ignored while a load is running. The tap still counts as handled,
                    // because true is returned either way.
                    if (!ViewModel.IsLoading)
                    {
                        ViewModel.DoneCommand.Execute(null);
                    }
                    return true;
            }

            // Items other than Done fall through to the base handling.
            return base.OnOptionsItemSelected(item);
        }

        protected override void SetupUserInterface(View view)
        {
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            SiteList = view.FindViewById<ListView>(Resource.Id.siteList);
        }

        public override System.Threading.Tasks.Task<NavigationAction> ProcessBackButtonPressed(NavigationDirection navigationDirection)
        {
            // A failed check returns NoAction, so the user stays on this page. Back navigation
            // continues through the base only after the selection validates and maps.
            if (!ViewModel.ValidateAndMap())
            {
                return System.Threading.Tasks.Task.FromResult(NavigationAction.NoAction);
            }

            return base.ProcessBackButtonPressed(navigationDirection);
        }
        
        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title)
                .DisposeWith(ControlBindings.Value);

            SiteList.Bind(Adapter = new ReactiveListAdapter<SiteAccountInvite>(ViewModel.AvailableSites, (viewModel, parent) => new SelectableInvitationSiteView(viewModel, Activity, parent)))
                .DisposeWith(ControlBindings.Value);

            SiteList.Events()
                .ItemClick
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                    args =>
                        {
                            var item = Adapter[args.Position];
                            if (item == null) { return; }

                            // Selection state lives on each invite, so a click toggles that row
                            // directly instead of going through the list's view model. Empty
                            // positions are skipped.
                            item.ToggleCommand.Execute(null);
                        })
                .DisposeWith(ControlBindings.Value);
            
            this.WhenAnyObservable(vc => vc.ViewModel.NavigateBackCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                    {
                        // If a parent is present, it is told the sites are chosen while this
                        // fragment is still on the back stack. It is not told after the pop.
                        if (ViewModel.AddEditParent != null)
                        {
                            ViewModel.AddEditParent.SitesSelectedCommand.Execute(null);
                        }
                        
                        FragmentManager.PopBackStack();
                    })
                .DisposeWith(ControlBindings.Value);
            
            this.WhenAnyValue(vm => vm.ViewModel.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isLoading => { ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone; })
                .DisposeWith(ControlBindings.Value);
        }
    }
}
