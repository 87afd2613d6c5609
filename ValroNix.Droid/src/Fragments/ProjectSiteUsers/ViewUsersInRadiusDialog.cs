/*
 * Shows users who have known coordinates as markers around a project's location on a map, and lets
 * a tap on a marker select that user. SetupUserInterface places a map fragment in the layout's
 * container, and BindControls subscribes to the view model's load and zoom commands on the main
 * thread. OnResume runs the load command; a failed load shows an alert, and each zoom command
 * result plots markers, moves the camera and draws the radius circle. A marker's snippet carries
 * the account id, which Map_MarkerClick parses back to find the user before running the selection
 * command and popping the back stack.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ValroNix.MobileCore.Values;
using Splat;
using EightBot.BigBang.Droid.Helpers;
using ValroNix.Droid.Extensions;
using Android.Widget;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using System.Reactive.Subjects;
using ValroNix.MobileCore.ViewModels;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using EightBot.BigBang.Extensions;
using ReactiveUI;

namespace ValroNix.Droid.Fragments.ProjectSiteUsers
{
    public class ViewUsersInRadiusDialog : SupportFragmentBase<MobileCore.ViewModels.ProjectSiteUsers.ViewUsersInRadius>
    {
        #region Fields

        FrameLayout _mapContainer = null;
        SupportMapFragment _map = null;

        #endregion Fields

        #region Constructors

        public ViewUsersInRadiusDialog(MobileCore.ViewModels.ProjectSiteUsers.AddEditProjectSiteUser parent)
        {
            // The view model is built from the parent add/edit view model; the parameterless
            // constructor leaves ViewModel unset here.
            ViewModel = new MobileCore.ViewModels.ProjectSiteUsers.ViewUsersInRadius(parent);
        }

        public ViewUsersInRadiusDialog()
        {
        }

        #endregion Constructors

        #region Overrides

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ViewUsersInRadius, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            // Runs on every resume, so returning to this screen reloads the users.
            ViewModel.LoadCommand.Execute(null);
        }

        public override void OnDestroyView()
        {
            // Removal is skipped when the map was never created or the activity is gone.
            // CommitAllowingStateLoss is used because this can run after state is saved, where
            // Commit would throw.
            if (_map != null && Activity != null && !Activity.IsDestroyed)
            {
                using (var transaction = Activity.SupportFragmentManager.BeginTransaction())
                {
                    transaction.Remove(_map);
                    transaction.CommitAllowingStateLoss();
                }
            }

            base.OnDestroyView();
        }

        #endregion Overrides

        #region Functions

        protected override void SetupUserInterface(Android.Views.View view)
        {
            _mapContainer = view.FindViewById<FrameLayout>(Resource.Id.map_container);

            // Zoom buttons are hidden but gestures stay on. The fixed target is only the initial
            // camera until the zoom command moves it.
            var options = new GoogleMapOptions()
                 .InvokeMapType((int)GoogleMap.MapTypeNormal)
                 .InvokeCompassEnabled(true)
                 .InvokeZoomControlsEnabled(false)
                 .InvokeZoomGesturesEnabled(true)
                 .InvokeScrollGesturesEnabled(true)
                 .InvokeCamera(CameraPosition.InvokeBuilder()
                     .Target(new LatLng(37.09024, -95.712891))
                     .Build());

            _map = SupportMapFragment.NewInstance(options);

            // The map goes through the activity's fragment manager, not a child manager, which is
            // why OnDestroyView removes it explicitly.
            using (var transaction = Activity.SupportFragmentManager.BeginTransaction())
            {
                transaction.Add(Resource.Id.map_container, _map);
                transaction.Commit();
            }
        }

        void Map_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            int accountId;

            // A snippet that isn't a number, or an id matching no available user, is ignored.
            // Example: snippet "42" parses to 42 and selects the first user with AccountId 42.
            if (int.TryParse(e.Marker.Snippet, out accountId))
            {
                var applicableUser = ViewModel.AvailableUsers.Where(au => au.AccountId == accountId).FirstOrDefault();

                if (applicableUser != null)
                {
                    ViewModel.UserSelectedCommand.Execute(applicableUser);

                    // Closes this screen once a user has been chosen.
                    FragmentManager.PopBackStack();
                }
            }
        }

        protected override void BindControls()
        {
            // A false result from LoadCommand shows the network error alert; the subscription is
            // disposed along with ControlBindings.
            this.WhenAnyObservable(x => x.ViewModel.LoadCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async (success) =>
                {
                    if (!success)
                    {
                        await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Alert_LoadFailed, Strings.AlertMessage_NetworkErrorCheckConnection, Strings.Common_Ok, null, null, Colors.Orange.ToNative());
                    }
                })
                .DisposeWith(ControlBindings.Value);
            this.WhenAnyObservable(x => x.ViewModel.ZoomToProjectLocationCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe((_) =>
                {
                    // Users missing either coordinate get no marker. A null name part becomes
                    // empty, so FirstName "Ann" with a null LastName gives the title "Ann ".
                    var markers = ViewModel.AvailableUsers
                    .Where(x => x.Latitude.HasValue && x.Longitude.HasValue)
                    .Select(x =>
                    {
                        var options = new MarkerOptions();

                        options.SetPosition(new LatLng(x.Latitude.Value, x.Longitude.Value));
                        options.SetTitle($"{x.FirstName ?? string.Empty} {x.LastName ?? string.Empty}");
                        options.SetSnippet((x.AccountId).ToString());

                        return options;
                    })
                    .ToArray();

                    // If the map isn't ready yet, nothing is plotted for this command result.
                    if (_map.Map == null)
                        return;

                    // Detaching before attaching keeps repeated zoom results from registering the
                    // click handler more than once.
                    _map.Map.MarkerClick -= Map_MarkerClick;
                    _map.Map.MarkerClick += Map_MarkerClick;

                    _map.Map.PlotItemsWithCustomMarker(Activity, true, markers);

                    // The camera and circle need both project coordinates. Radius feeds both the
                    // zoom level and the circle radius, which the map library takes in meters.
                    if (ViewModel.Project.Latitude != null && ViewModel.Project.Longitude != null)
                    {
                        // The using blocks dispose the native map wrappers once the camera is
                        // moved and the circle is added.
                        using (var latLng = new LatLng(ViewModel.Project.Latitude.Value, ViewModel.Project.Longitude.Value))
                        using (var cameraBuilder = CameraPosition.InvokeBuilder().Target(latLng).Zoom((float)MapCalculations.ZoomLevel(ViewModel.Project.Radius)))
                        using (var camera = cameraBuilder.Build())
                        using (var cameraUpdate = CameraUpdateFactory.NewCameraPosition(camera))
                        using (var circleOptions = new CircleOptions())
                        {
                            _map.Map.MoveCamera(cameraUpdate);

                            circleOptions.InvokeCenter(latLng);
                            circleOptions.InvokeRadius(ViewModel.Project.Radius);
                            circleOptions.InvokeFillColor(Colors.WhiteSeventyFivePercent.ToNative());
                            circleOptions.InvokeStrokeColor(Colors.Orange.ToNative());

                            _map.Map.AddCircle(circleOptions);
                        }
                    }
                })
                .DisposeWith(ControlBindings.Value);
        }

        #endregion Functions
    }
}
