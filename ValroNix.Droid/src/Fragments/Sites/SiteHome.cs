/*
 * Shows one site's address, description and map position, and routes the user to edit, user-list,
 * estimate or previous screens. The view model is built from the project and site ids;
 * SetupUserInterface finds the text views and button and places a map child fragment, and
 * BindControls wires view-model properties and commands to them, with every subscription held in
 * ControlBindings. Each OnResume runs LoadCommand. When ZoomToLocationCommand emits, the map is
 * cleared and redrawn with a marker, camera and circle for the site. Navigation commands are
 * observed on the main thread and swap or pop fragments.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Android.App;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using EightBot.BigBang.Droid.Fragments;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Extensions;
using Android.Content;
using ValroNix.Droid.Fragments.ProjectSiteUsers;
using EightBot.BigBang.Droid.Helpers;
using ValroNix.Droid.Fragments.Estimate;
using Splat;



namespace ValroNix.Droid.Fragments.Sites
{
    public class SiteHome : SupportFragmentBase<ViewSite>
    {

        private FrameLayout _mapContainer;
        private SupportMapFragment _map;
        private TextView _address;
        private TextView _description;
        private Button _estimates;


        /// <summary>
        /// Builds the ViewSite view model from both ids; the parameterless constructor below sets
        /// no view model.
        /// </summary>
        public SiteHome(int projectId, int siteId) : base()
        {
         
            ViewModel = new ViewSite(projectId, siteId);
        }

        public SiteHome() : base()
        {
        }

        public override void OnResume()
        {
            // LoadCommand runs on every resume, so the site is reloaded each time the fragment
            // comes back to the foreground.
            base.OnResume();

            ((Activity)Activity).ActionBar.SetDisplayHomeAsUpEnabled(true);

            // Setting this lets the fragment take part in the activity's options menu, so
            // OnCreateOptionsMenu and OnPrepareOptionsMenu are called.
            HasOptionsMenu = true;

            ViewModel.LoadCommand.Execute(null);
        }

        /// <summary>
        /// Inflates the menu through the activity's inflater rather than the inflater passed in.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            ((Activity)Activity).MenuInflater.Inflate(Resource.Menu.Menu_Options_Details, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {

                case Resource.Id.menu_edit:

                    // The keyboard is dismissed before EditCommand runs, as that command may lead
                    // to navigation away from this screen.
                    Utilities.DismissKeyboard(this);

                    ViewModel.EditCommand.Execute(null);

                    return true;

                default:

                    // Any item other than edit goes to the base handler, which decides whether it
                    // is consumed.
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // FindItem returns null when the inflated menu has no edit item, so the null check
            // keeps the method from failing in that case.
            var editMenuItem = menu.FindItem(Resource.Id.menu_edit);

            if (editMenuItem != null)
            {
                // Re-evaluated each time the menu is invalidated; the CanEdit subscription in
                // BindControls triggers that.
                editMenuItem.SetEnabledWithAlpha(ViewModel.CanEdit);
            }

            base.OnPrepareOptionsMenu(menu);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with no parent; the base call follows and the inflated view is what is
            // returned.
            var view = inflater.Inflate(Resource.Layout.SiteHome, null);

            base.OnCreateView(inflater, container, savedInstanceState);


            return view;
        }

        protected override void SetupUserInterface(View view)
        {
            _mapContainer = view.FindViewById<FrameLayout>(Resource.Id.map);
            // The map starts at a fixed target with zoom and scroll gestures and zoom controls
            // off, so only a later camera move changes the view.
            var options = new GoogleMapOptions()
                        .InvokeMapType(GoogleMap.MapTypeNormal)
                        .InvokeCompassEnabled(true)
                        .InvokeZoomControlsEnabled(false)
                        .InvokeZoomGesturesEnabled(false)
                        .InvokeScrollGesturesEnabled(false)
                        .InvokeCamera(CameraPosition.InvokeBuilder()
                        .Target(new LatLng(37.09024, -95.712891))
                        .Build());
            _map = SupportMapFragment.NewInstance(options);
            // Replace puts the map fragment into the map container as a child of this fragment.
            using (var transaction = ChildFragmentManager.BeginTransaction())
            {
                transaction.Replace(Resource.Id.map, _map);
                transaction.Commit();
            }

            _address = view.FindViewById<TextView>(Resource.Id.Address);
            _description = view.FindViewById<TextView>(Resource.Id.Description);

            _estimates = view.FindViewById<Button>(Resource.Id.estimates);
        }

        protected override void BindControls()
        {
            this.WhenAnyValue(v => v.ViewModel.Site.Address)
                .BindTo(_address, t => t.Text).DisposeWith(ControlBindings);

            this.WhenAnyValue(v => v.ViewModel.Site.Description)
                .BindTo(_description, t => t.Text).DisposeWith(ControlBindings);

            this.BindCommand(ViewModel, vc => vc.EstimatesCommand, vc => vc._estimates)
                .DisposeWith(ControlBindings);


            // Runs only when both coordinates are present; without them nothing is drawn and the
            // camera stays where it is.
            this.WhenAnyObservable(x => x.ViewModel.ZoomToLocationCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                if (ViewModel.Site.Latitude.HasValue && ViewModel.Site.Longitude.HasValue)
                {
                    var sitePosition = new MarkerOptions();
                    sitePosition.SetPosition(new LatLng(ViewModel.Site.Latitude.Value, ViewModel.Site.Longitude.Value));
                    sitePosition.SetTitle(ViewModel.Site.Name);

                    // If the map object is not available yet, the call returns without drawing
                    // anything.
                    if (_map.Map == null)
                        return;

                    // PlotItems clears the map first, so it must run before AddCircle; in the
                    // other order the circle would be erased.
                    PlotItems(_map.Map, sitePosition);

                    // The zoom is derived from the same 2000 value used as the circle radius in
                    // meters. Each Java-backed object is disposed when the using block ends.
                    using (var target = new LatLng(ViewModel.Site.Latitude.Value, ViewModel.Site.Longitude.Value))
                    using (var builder = CameraPosition.InvokeBuilder().Target(target)
                                                .Zoom((float)MapCalculations.ZoomLevel(2000)))
                    using (var cameraPosition = builder.Build())
                    using (var desiredPosition = CameraUpdateFactory.NewCameraPosition(cameraPosition))
                    using (var circleOptions = new CircleOptions())
                    {
                        _map.Map.MoveCamera(desiredPosition);
                        circleOptions.InvokeCenter(target);
                        circleOptions.InvokeRadius(2000);
                        circleOptions.InvokeFillColor((int)Colors.WhiteSeventyFivePercent.ToNative());
                        circleOptions.InvokeStrokeColor((int)Colors.Orange.ToNative());
                        _map.Map.AddCircle(circleOptions);
                    }
                }

            }).DisposeWith(ControlBindings);


            // Opens the add/edit screen for the loaded site's project and site ids.
            this.WhenAnyObservable(vm => vm.ViewModel.NavigateToAddEditSiteCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                SwitchToFragment(new AddEditSite(ViewModel.Site.ProjectId, ViewModel.Site.SiteId));
            }).DisposeWith(ControlBindings);


            this.WhenAnyObservable(vm => vm.ViewModel.NavigateToUsersListCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                SwitchToFragment(new ProjectSiteUserList(ViewModel.Site.ProjectId, ViewModel.Site.SiteId));
            }).DisposeWith(ControlBindings);


            this.WhenAnyObservable(vm => vm.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                FragmentManager.PopBackStack();
            }).DisposeWith(ControlBindings);


            // Invalidating the menu makes Android call OnPrepareOptionsMenu again, which applies
            // the new CanEdit state to the edit item.
            this.WhenAnyValue(vc => vc.ViewModel.CanEdit).ObserveOn(RxApp.MainThreadScheduler).Subscribe(canEdit =>
            {
                ((Activity)Activity).InvalidateOptionsMenu();
            }).DisposeWith(ControlBindings);

            this.WhenAnyValue(vm => vm.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
            {

            }).DisposeWith(ControlBindings);


            this.WhenAnyObservable(x => x.ViewModel.NavigateToEstimateListCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                // The estimate list is filtered by the current project and site.
                ReplaceFragmentStack(1, EstimateList.EstimateListWithProjectAndSiteFilter(ViewModel.Project, ViewModel.Site));
            }).DisposeWith(ControlBindings);



        }

        /// <summary>
        /// Clears every existing marker, circle and shape, then adds the given markers in order. A
        /// null map is ignored. An empty array just leaves the map cleared.
        /// </summary>
        public void PlotItems(GoogleMap map, params MarkerOptions[] markerOptions)
        {
            if (map == null)
                return;
            map.Clear();
            foreach (var marker in markerOptions)
                map.AddMarker(marker);
        }
    }
}
