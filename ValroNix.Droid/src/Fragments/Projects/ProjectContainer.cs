/*
 * Shows projects as pages of a ViewPager and mirrors those pages as action bar tabs, keeping tab
 * and page selection in step and showing the add-project menu item only where it applies. OnResume
 * switches the action bar into tab mode and builds one tab per page, and OnPause removes the tabs
 * and restores standard navigation. BindControls creates the pager adapter whenever the view model
 * changes. Page changes update the menu, reload the page, select the matching tab and record the
 * index in the view model. The add item's visibility is decided both in OnPrepareOptionsMenu and
 * by a subscription to CanAddProjects.
 */
using System;
using ValroNix.MobileCore.ViewModels.Projects;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Extensions;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.App;
using Android.Views;
using Android.OS;
using Android.Widget;
using System.Linq;
using Android.Support.V4.Widget;
using ValroNix.Droid.Adapters.Projects;
using Android.Graphics;
using System.Reactive.Linq;
using ReactiveUI;
using ValroNix.Droid.AdapterViews.Projects;
using EightBot.BigBang.Droid;

namespace ValroNix.Droid.Fragments.Projects
{
    public class ProjectContainer : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<ValroNix.MobileCore.ViewModels.Projects.ProjectContainer>
    {
        ViewPager Container;
        ProjectContainerAdapter Adapter;
        IMenuItem AddProject;

        public ProjectContainer()
        {
            ViewModel = new MobileCore.ViewModels.Projects.ProjectContainer();                
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(Resource.Menu.project_add_menu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu (IMenu menu)
        {
           // The item reference is kept so the CanAddProjects subscription can toggle it between
           // menu rebuilds.
           AddProject = menu.FindItem(Resource.Id.AddProject);
            
           // On page 0 the item is shown only when the adapter's project list view model allows
           // adding. If that view model is absent, the item keeps its inflated visibility.
           if(Adapter?.ProjectList?.ViewModel != null && Container.CurrentItem == 0)
           {
               AddProject.SetVisible(Adapter.ProjectList.ViewModel.CanAddProjects);
           }
           // Page 1 always hides the add item, whatever CanAddProjects holds.
           if(Container.CurrentItem ==1) {
                AddProject.SetVisible(false);
            }
            
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Adapter_Project_container, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            RefreshTabs();

            HasOptionsMenu = true;
        }

        public override void OnPause()
        {
            Activity.ActionBar.RemoveAllTabs();

            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            base.OnPause();
        }

        protected override void SetupUserInterface(View view)
        {
            Container = view.FindViewById<ViewPager>(Resource.Id.ProjectViewPager);
        }            

        protected override void BindControls() 
        {
            // Every binding is added to ControlBindings so it is disposed together with the
            // others.
            this.OneWayBind(ViewModel, vm => vm.Title, v => v.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel).ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(vm => 
                    {
                        // A fresh adapter is built on ChildFragmentManager each time ViewModel
                        // emits, so the tabs are rebuilt and the current page reloaded to match
                        // it.
                        Container.Bind(Adapter =  new ProjectContainerAdapter(ChildFragmentManager));
                        RefreshTabs();
                        Adapter.ReloadPage(Container.CurrentItem);
                    }).DisposeWith(ControlBindings.Value);

            Observable.FromEventPattern<EventHandler<ViewPager.PageSelectedEventArgs>, ViewPager.PageSelectedEventArgs>(
                x => Container.PageSelected += x, x => Container.PageSelected -= x)
                .ObserveOn(RxApp.MainThreadScheduler)
                          .Subscribe(args =>
                                     {
                                     // Invalidating makes OnPrepareOptionsMenu run again for the
                                     // newly selected page.
                                     Activity.InvalidateOptionsMenu();
                                     Adapter.ReloadPage(args.EventArgs.Position);
                                     // The tab is selected only when it differs, so the tab
                                     // already showing is not selected a second time.
                                     if (args.EventArgs.Position != Activity.ActionBar.SelectedTab.Position)
                                            {
                                                Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt(args.EventArgs.Position));
                                            }
                                            ViewModel.SelectedPageIndex = args.EventArgs.Position;
                                     })
                          .DisposeWith(ControlBindings.Value);

            // Values are dropped until OnPrepareOptionsMenu has found the menu item and the pager
            // exists.
            this.WhenAnyValue(x => x.Adapter.ProjectList.ViewModel.CanAddProjects)
                .Where(_ => AddProject != null && Container != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isOwner => 
                           {
                               if(Container?.CurrentItem == 0)
                               {
                                   AddProject?.SetVisible(isOwner);
                                   // The menu is rebuilt so OnPrepareOptionsMenu reapplies the
                                   // same rule.
                                   Activity.InvalidateOptionsMenu();
                               }
                           })
                .DisposeWith(ControlBindings.Value);

           }  

        protected void RefreshTabs()
        {
            // Tabs are cleared first because this runs on every resume and after each adapter
            // rebuild. Without clearing, tabs would pile up.
            Activity.ActionBar.RemoveAllTabs();

            // One tab per adapter page, titled from GetPageTitle, so tab index i matches page i.
            // Three pages give tabs 0 to 2.
            for (int i = 0; i < Container.Adapter.Count; i++)
            {
                Activity.ActionBar.AddTab(Container.GetViewPageTab(Activity.ActionBar, Container.Adapter.GetPageTitle(i)));
            }
        }
    }
}
