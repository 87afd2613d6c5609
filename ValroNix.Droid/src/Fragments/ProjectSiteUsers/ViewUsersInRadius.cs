/*
 * Shows users who have coordinates as markers on a map around a project site, and lets the person
 * pick one by tapping a marker. Interface setup places a map fragment in the container and
 * registers this class for the map-ready callback, and each resume runs the view model's load
 * command. Bindings show an alert when loading fails. When the zoom command fires, they plot the
 * markers, center the camera on the project and draw its radius circle. A marker tap reads the
 * account id from the snippet, asks for confirmation, then runs the selection command and leaves
 * the screen.
 */
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Views;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ValroNix.Droid.Extensions;
using System;
using Android.OS;
using Android.Views;
using Android.Runtime;
using System.Linq;
using Android.Gms.Maps;
using Android.Support.V4.App;
using Android.Gms.Maps.Model;
using System.Reactive.Linq;
using ReactiveUI;
using Android.Widget;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Helpers;
using Splat;

namespace ValroNix.Droid.Fragments.ProjectSiteUsers
{
    /// <summary>
    /// Implementing IOnMapReadyCallback is what lets GetMapAsync(this) in SetupUserInterface
    /// deliver the map to OnMapReady.
    /// </summary>
    public class ViewUsersInRadius : SupportFragmentBase<ValroNix.MobileCore.ViewModels.ProjectSiteUsers.ViewUsersInRadius>, IOnMapReadyCallback
    {
        FrameLayout _mapContainer;
        /// <summary>
        /// Stays null until SetupUserInterface runs, and its Map can still be null afterwards, so
        /// the zoom handler checks both before plotting.
        /// </summary>
        Android.Gms.Maps.SupportMapFragment _map;

        public ViewUsersInRadius(MobileCore.ViewModels.ProjectSiteUsers.AddEditProjectSiteUser parent)
        {
            this.ViewModel = new MobileCore.ViewModels.ProjectSiteUsers.ViewUsersInRadius(parent);
        }

        /// <summary>
        /// Leaves ViewModel unset, so OnResume skips the load command through its null-conditional
        /// call.
        /// </summary>
        public ViewUsersInRadius()
        {
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ViewUsersInRadiusView, null);

            // The base call's return value is discarded; only the view inflated above is returned.
            base.OnCreateView(inflater, container, savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);

            this.ViewModel?.LoadCommand.Execute(null);
        }

        protected override void SetupUserInterface(Android.Views.View view)
        {
            _mapContainer = view.FindViewById<FrameLayout>(Resource.Id.ViewUserInRadiusMapContainer);

            // The initial camera sets only a target and no zoom; the project-centered view is
            // applied later, when the zoom command fires.
            var options = new GoogleMapOptions()
                                .InvokeMapType(GoogleMap.MapTypeNormal)
                                .InvokeCompassEnabled(true)
                                .InvokeZoomControlsEnabled(false)
                                .InvokeZoomGesturesEnabled(true)
                                .InvokeScrollGesturesEnabled(true)
                                .InvokeCamera(CameraPosition.InvokeBuilder()
                                .Target(new LatLng(37.09024, -95.712891))
                                .Build());

            _map = SupportMapFragment.NewInstance(options);

            // The map arrives asynchronously through OnMapReady, so the marker-click subscription
            // does not exist until then.
            _map.GetMapAsync(this);

            using (var x = this.ChildFragmentManager.BeginTransaction())
            {
                x.Add(Resource.Id.ViewUserInRadiusMapContainer, _map);
                x.Commit();
            }
        }

        protected override void BindControls()
        {
            // LoadCommand yields a success flag; only false produces the network-error alert, and
            // true is ignored.
            this.WhenAnyObservable(t => t.ViewModel.LoadCommand).ObserveOn(ReactiveUI.RxApp.MainThreadScheduler).Subscribe(async success =>
            {
                if (!success)
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(
                    this.Activity,
                    ValroNix.MobileCore.Values.Strings.Alert_LoadFailed,
                    ValroNix.MobileCore.Values.Strings.AlertMessage_NetworkErrorCheckConnection,
                    ValroNix.MobileCore.Values.Strings.Common_Ok,
                    null,
                    null,
                    ValroNix.MobileCore.Values.Colors.Orange.ToNative());
                }
            }).DisposeWith(this.ControlBindings.Value);

            this.WhenAnyObservable(t => t.ViewModel.ZoomToProjectLocationCommand).ObserveOn(ReactiveUI.RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                // Users missing either coordinate are skipped. The title joins first and last
                // names with a space, treating null parts as empty, so "Ana" with a null last name
                // gives "Ana ". The snippet holds the account id as text, which OnMapReady parses
                // back to find the user.
                var options = (from x in this.ViewModel.AvailableUsers
                               where x.Latitude.HasValue && x.Longitude.HasValue
                               select new MarkerOptions().SetPosition(new LatLng(x.Latitude.Value, x.Longitude.Value)).SetTitle($"{x.FirstName ?? string.Empty} {x.LastName ?? string.Empty}").SetSnippet($"{x.AccountId}")).ToArray();

                // The marker list is built before this check, but nothing is plotted or moved if
                // the map is not available yet.
                if (_map?.Map == null)
                    return;

                _map.Map.PlotItemsWithCustomMarker(this.Activity, true, options);

                // The camera move and circle need both project coordinates; with either missing,
                // only the markers are shown.
                if (this.ViewModel.Project.Latitude.HasValue && this.ViewModel.Project.Longitude.HasValue)
                {
                    // Each Java-backed map object is wrapped in using so it is disposed once the
                    // camera and circle have been applied.
                    using (var center = new LatLng(this.ViewModel.Project.Latitude.Value, this.ViewModel.Project.Longitude.Value))
                    {
                        // The zoom level comes from MapCalculations.ZoomLevel applied to the
                        // project radius, so a larger radius feeds a different zoom while the
                        // camera stays centered on the project.
                        using (var cameraBuilder = CameraPosition.InvokeBuilder().Target(center).Zoom((float)MapCalculations.ZoomLevel(this.ViewModel.Project.Radius)))
                        {
                            using (var cameraPosition = cameraBuilder.Build())
                            {
                                using (var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition))
                                {
                                    using (var circleOption = new CircleOptions())
                                    {
                                        // The camera jumps without animation before the circle is
                                        // added at the same center.
                                        _map.Map.MoveCamera(cameraUpdate);

                                        circleOption.InvokeCenter(center);
                                        // Google Maps reads a circle radius in meters, so the
                                        // project radius is drawn directly in those units.
                                        circleOption.InvokeRadius(this.ViewModel.Project.Radius);
                                        circleOption.InvokeFillColor(ValroNix.MobileCore.Values.Colors.WhiteSeventyFivePercent.ToNative());
                                        circleOption.InvokeStrokeColor(ValroNix.MobileCore.Values.Colors.Orange.ToNative());

                                        _map.Map.AddCircle(circleOption);
                                    }
                                }
                            }
                        }
                    }
                }
            }).DisposeWith(this.ControlBindings.Value);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // The click subscription is tied to ControlBindings, so it is disposed along with the
            // other bindings.
            Observable.FromEventPattern<GoogleMap.MarkerClickEventArgs>(
                                _ => googleMap.MarkerClick += _,
                                _ => googleMap.MarkerClick -= _)
                                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                                .Subscribe(async args =>
                                {
                                    int accountId;

                                    // Markers whose snippet is not an integer do nothing on tap.
                                    if (int.TryParse(args.EventArgs.Marker.Snippet, out accountId))
                                    {
                                        // Takes the first user with the matching account id; if
                                        // none matches, the tap is ignored.
                                        var user = this.ViewModel.AvailableUsers.FirstOrDefault(au => au.AccountId == accountId);

                                        if (user != null)
                                        {
                                            var response = await ModalAlertDialog.ShowModalAlertViewAsync(this.Activity,
                                                                                                       "Confirm User",
                                                                                                       string.Format(ValroNix.MobileCore.Values.Strings.ViewUsersInRadius_ConfirmSelectionMessage, user.Name),
                                                                                                       ValroNix.MobileCore.Values.Strings.Common_Ok,
                                                                                                       null,
                                                                                                       ValroNix.MobileCore.Values.Strings.Common_Cancel,
                                                                                                       ValroNix.MobileCore.Values.Colors.Orange.ToNative());

                                            // Selection happens only when the dialog reports its
                                            // right button; any other response leaves the map
                                            // open.
                                            if (response == SelectedModalAlertViewButton.Right)
                                            {
                                                this.ViewModel.UserSelectedCommand.Execute(user);

                                                // After the view model receives the chosen user, the
                                                // back stack is popped to return to the previous
                                                // screen.
                                                this.FragmentManager.PopBackStack();
                                            }
                                        }
                                    }
                                }).DisposeWith(this.ControlBindings.Value);
        }


    }
}
