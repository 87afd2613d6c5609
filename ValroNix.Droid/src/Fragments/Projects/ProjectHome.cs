/*
 * Shows one project in an Android support fragment: a fixed map with the project's sites and area,
 * plus buttons that open its sites, users and estimates. The project-id constructor builds the
 * view model, and each OnResume runs LoadCommand. BindControls links view-model output to the UI.
 * When ZoomToProjectLocationCommand emits, site markers and a project circle are drawn on the map,
 * and when a navigation command emits, another fragment is shown. Changes to CanEdit rebuild the
 * options menu, and OnPrepareOptionsMenu then enables or disables the edit item to match.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Helpers;
using ValroNix.Droid.Extensions;
using ValroNix.Droid.Fragments.Estimate;
using ValroNix.Droid.Fragments.ProjectSiteUsers;
using ValroNix.Droid.Fragments.Sites;
using ValroNix.MobileCore.ViewModels.Projects;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Sites;
using Splat;

namespace ValroNix.Droid.Fragments.Projects
{
    public class ProjectHome : SupportFragmentBase<MobileCore.ViewModels.Projects.ProjectHome>
    {
        private FrameLayout _mapContainer;
        private SupportMapFragment _map;
        private Button _sites;
        private Button _users;
        private Button _estimates;
        /// <summary>
        /// Creates the view model for the given project, so this is the constructor that leaves the
        /// fragment ready to load.
        /// </summary>
        public ProjectHome(int projectId) : base()
        {
            ViewModel = new MobileCore.ViewModels.Projects.ProjectHome(projectId);
        }

        /// <summary>
        /// Android needs a public parameterless constructor to recreate fragments, and this one
        /// assigns no view model.
        /// </summary>
        public ProjectHome()
        {
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates through the activity's MenuInflater rather than the inflater parameter.
            Activity.MenuInflater.Inflate(Resource.Menu.projects_home, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.projects_home_edit:
                    // Returning true marks the edit item as handled, so base handling is skipped
                    // for it.
                    ViewModel.EditCommand.Execute(null);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            var editItem = menu.FindItem(Resource.Id.projects_home_edit);

            if (editItem != null)
            {
                // Runs each time the menu is invalidated, so the item's enabled state follows the
                // current CanEdit value.
                editItem.SetEnabledWithAlpha(ViewModel.CanEdit);
            }

            base.OnPrepareOptionsMenu(menu);
        }


        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Set on every resume, together with the up button, so the options menu callbacks are
            // requested.
            HasOptionsMenu = true;

            // Runs on every resume, so returning to this fragment reloads the project.
            ViewModel.LoadCommand.Execute(null);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root, and the base call's return value is ignored in favour of
            // this view.
            var view = inflater.Inflate(Resource.Layout.ProjectHome, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            _mapContainer = view.FindViewById<FrameLayout>(Resource.Id.projects_home_map_container);
            // Zoom and scroll gestures are off and zoom controls are hidden, so only code moves
            // the camera; the initial target is a fixed coordinate until a project location is
            // plotted.
            var options = new GoogleMapOptions()
                .InvokeMapType(GoogleMap.MapTypeNormal)
                .InvokeCompassEnabled(true)
                .InvokeZoomControlsEnabled(false)
                .InvokeZoomGesturesEnabled(false)
                .InvokeScrollGesturesEnabled(false)
                .InvokeCamera(CameraPosition.InvokeBuilder().Target(new LatLng(37.09024, -95.712891)).Build());

            _map = SupportMapFragment.NewInstance(options);

            // The map fragment is placed in the container through this fragment's child fragment manager.
            using (var transaction = ChildFragmentManager.BeginTransaction())
            {
                // Replace swaps out any fragment already in the container instead of stacking a
                // second map.
                transaction.Replace(Resource.Id.projects_home_map_container, _map);
                transaction.Commit();
            }

            _sites = view.FindViewById<Button>(Resource.Id.project_home_sites);
            _users = view.FindViewById<Button>(Resource.Id.project_home_users);
            _estimates = view.FindViewById<Button>(Resource.Id.project_home_estimates);
        }

        protected override void BindControls()
        {
            /* Bind ViewModel Title as the ActionBar title */
            this.OneWayBind(ViewModel, vm => vm.Title, x => x.Activity.ActionBar.Title).DisposeWith(ControlBindings);

            /* Setup Map Plotting */
            this.WhenAnyObservable(x => x.ViewModel.ZoomToProjectLocationCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Only sites with both latitude and longitude become markers, each titled with
                    // the site name, and the array is built before the map check below.
                    var sites = ViewModel.Sites
                        .Where(x => x.Latitude.HasValue && x.Longitude.HasValue)
                        .Select(x =>
                        {
                            var marker = new MarkerOptions();
                            marker.SetPosition(new LatLng(x.Latitude.Value, x.Longitude.Value));
                            marker.SetTitle(x.Name);

                            return marker;
                        })
                        .ToArray();

                    // With no map available, the whole update is skipped, including the circle and
                    // camera.
                    if (_map.Map == null)
                        return;

                    _map.Map.PlotItems(true, sites);

                    // The camera and circle are drawn only when the project has both coordinates.
                    // The zoom is derived from the project radius, and the same radius sizes the
                    // circle.
                    if (ViewModel.Project.Latitude.HasValue && ViewModel.Project.Longitude.HasValue)
                    {
                        var targetProject = new LatLng(ViewModel.Project.Latitude.Value, ViewModel.Project.Longitude.Value);

                        var cameraPosition = CameraPosition.InvokeBuilder()
                            .Target(targetProject)
                            .Zoom((float)MapCalculations.ZoomLevel(ViewModel.Project.Radius))
                            .Build();

                        var cameraUpdate = CameraUpdateFactory
                            .NewCameraPosition(cameraPosition);

                        var projectMapCircle = new CircleOptions();

                        // Moves the camera at once, without animation, before the circle is added
                        // at the same centre.
                        _map.Map.MoveCamera(cameraUpdate);
                        projectMapCircle.InvokeCenter(targetProject);
                        // CircleOptions radius is in metres, so the project radius is used here as
                        // metres.
                        projectMapCircle.InvokeRadius(ViewModel.Project.Radius);
                        projectMapCircle.InvokeFillColor(Colors.WhiteSeventyFivePercent.ToNative());
                        projectMapCircle.InvokeStrokeColor(Colors.Orange.ToNative());

                        _map.Map.AddCircle(projectMapCircle);
                    }
                })
                .DisposeWith(ControlBindings);

            /* Setup Button Actions */
            this.BindCommand(ViewModel, x => x.NavigateToSiteListCommand, x => x._sites)
                .DisposeWith(ControlBindings);

            // Each button runs its navigation command, and the matching subscriptions below react
            // when that command emits.
            this.BindCommand(ViewModel, x => x.NavigateToProjectSiteUserListCommand, x => x._users)
                .DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, x => x.NavigateToEstimateListCommand, x => x._estimates)
                .DisposeWith(ControlBindings);

            /* Setup Activity Changing on CanEdit */
            this.WhenAnyValue(x => x.ViewModel.CanEdit)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(canEdit => Activity.InvalidateOptionsMenu())
                .DisposeWith(ControlBindings);

            /* Setup Command Executions */
            this.WhenAnyObservable(vc => vc.ViewModel.EditCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                })
                .DisposeWith(ControlBindings);

            // Opens the site list for this project, passing the project name along with its id.
            this.WhenAnyObservable(x => x.ViewModel.NavigateToSiteListCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    SwitchToFragment(new Sites.SiteList(ViewModel.Project.ProjectId, ViewModel.Project.Name));
                })
                .DisposeWith(ControlBindings);

            this.WhenAnyObservable(x => x.ViewModel.NavigateToProjectSiteUserListCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Opens the user list for this project's sites, keyed by project id only.
                    SwitchToFragment(new ProjectSiteUserList(ViewModel.Project.ProjectId));
                })
                .DisposeWith(ControlBindings);

            this.WhenAnyObservable(x => x.ViewModel.NavigateToEstimateListCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Unlike the other two buttons, this uses ReplaceFragmentStack with 1 and
                    // passes the whole project with null as the second filter argument.
                    ReplaceFragmentStack(1, EstimateList.EstimateListWithProjectAndSiteFilter(ViewModel.Project, null));
                })
                .DisposeWith(ControlBindings);
        }
    }
}
