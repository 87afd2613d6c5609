/*
 * Drives an Android screen for adding or editing a site. It pairs a view model created from a
 * project id and site id with a map, text fields for search, name and description, and
 * retail/wholesale toggles. SetupUserInterface looks up the views and embeds a fixed-position map,
 * and BindControls wires two-way text bindings and reactive subscriptions to the view model's
 * commands. A location search geocodes the command's string, writes coordinates and address onto
 * the Site, and fires ZoomToLocationCommand, which marks and centres the map. Load and save
 * failures raise alert dialogs, and the toggles and SiteTypeIndex mirror each other.
 */
#region

using System;
using System.Linq;
using System.Reactive.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using EightBot.Droid.FloatLabeledEditText;
using ValroNix.Droid.Extensions;
using ValroNix.MobileCore.Values;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Droid.Helpers;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Views;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;
using ReactiveUI.Events;
using Splat;
using ValroNix.Droid.Views;
using Android.Widget;
using Android.Views;
using Android.Support.V4.App;
using EightBot.BigBang.ViewModel;
using Android.OS;

#endregion

namespace ValroNix.Droid.Fragments.Sites
{
	public class AddEditSite : SupportFragmentBase<ValroNix.MobileCore.ViewModels.Sites.AddEditSite>
	{
		FrameLayout MapContainer;
		SupportMapFragment Map;
		ProgressBar ProgressBar;
		private FloatLabeledEditText SearchBar;
		private FloatLabeledEditText SiteTitle;
		private FloatLabeledEditText Description;
		/// <summary>
		/// Save menu item, assigned in OnCreateOptionsMenu and null until then, which is why the
		/// IsExecuting subscription filters on it.
		/// </summary>
		IMenuItem _save;
		ToggleButton _toggleRetail;
		ToggleButton _toggleWholesale;

		/// <summary>
		/// Leaves ViewModel unassigned here; only the other constructor creates one.
		/// </summary>
		public AddEditSite()
		{

		}

        /// <summary>
        /// The site id defaults to 0 when omitted, and both ids are handed straight to the view
        /// model.
        /// </summary>
        public AddEditSite(int projectId, int siteId = 0)
		{
		    ViewModel = new ValroNix.MobileCore.ViewModels.Sites.AddEditSite(projectId, siteId);
		}

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Inflates with the Activity's MenuInflater rather than the inflater argument, then
            // keeps the save item so its enabled state can follow SaveCommand.
            Activity.MenuInflater.Inflate(ValroNix.Droid.Resource.Menu.add_edit_site_menu, menu);            
            _save = menu.FindItem(ValroNix.Droid.Resource.Id.menu_save);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case ValroNix.Droid.Resource.Id.menu_save:
                    {
                        // Skips a second SaveCommand run while a save is in progress, but still
                        // returns true so the tap counts as handled either way.
                        if (!ViewModel.IsSaving)
                        {
                            ViewModel.SaveCommand.Execute(null);
                        }
                        return true;
                    }

            }
            return base.OnOptionsItemSelected(item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(ValroNix.Droid.Resource.Layout.add_edit_site_layout, null);
            // The base call's returned view is discarded; the layout inflated above is what the
            // fragment shows.
            base.OnCreateView(inflater, container, savedInstanceState);
          return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            // Runs on every resume, so LoadCommand executes again each time the fragment comes
            // back to the foreground, not only on first display.
            HasOptionsMenu = true;
			ViewModel.LoadCommand.Execute(null);
        }

        protected override void SetupUserInterface(View view)
        {
            MapContainer = view.FindViewById<FrameLayout>(ValroNix.Droid.Resource.Id.map_container);
            // Scroll and zoom gestures and zoom controls are off, so the user cannot move the map;
            // only ZoomToLocationCommand changes its camera.
            var options = new GoogleMapOptions()
                .InvokeMapType(GoogleMap.MapTypeNormal)
                .InvokeCompassEnabled(true)
				.InvokeScrollGesturesEnabled(false)
				.InvokeZoomGesturesEnabled(false)
				.InvokeZoomControlsEnabled(false)
                .InvokeCamera(CameraPosition.InvokeBuilder().Target(new LatLng(37.090240, -95.712891)).Build());
            Map = SupportMapFragment.NewInstance(options);
            // The map is a child fragment swapped into map_container, so Map.Map is read later
            // from this instance.
            using (var fm = ChildFragmentManager.BeginTransaction())
            {
                fm.Replace(ValroNix.Droid.Resource.Id.map_container, Map);
                fm.Commit();
            }
            ProgressBar = view.FindViewById<ProgressBar>(ValroNix.Droid.Resource.Id.progress);
            SearchBar = view.FindViewById<FloatLabeledEditText>(ValroNix.Droid.Resource.Id.search_bar);
            SiteTitle = view.FindViewById<FloatLabeledEditText>(ValroNix.Droid.Resource.Id.site_name);
            Description = view.FindViewById<FloatLabeledEditText>(ValroNix.Droid.Resource.Id.description);
            _toggleRetail = view.FindViewById<ToggleButton>(ValroNix.Droid.Resource.Id.toggleRetail);
            _toggleWholesale = view.FindViewById<ToggleButton>(ValroNix.Droid.Resource.Id.toggleWholesale);

            // When the view model hides site type selection, both the container and each toggle
            // are set to Gone.
            if (!ViewModel.ShowSiteTypeSelection)
            {
                view.FindViewById<LinearLayout>(ValroNix.Droid.Resource.Id.toggleLayout).Visibility = ViewStates.Gone;
                _toggleRetail.Visibility = ViewStates.Gone;
                _toggleWholesale.Visibility = ViewStates.Gone;
            }
        }

        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, vc => vc.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);                
            this.Bind(ViewModel, vm => vm.SearchString, vc => vc.SearchBar.Text).DisposeWith(ControlBindings.Value);
			this.Bind(ViewModel, vm => vm.Site.Name, vc => vc.SiteTitle.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Site.Description, vc => vc.Description.Text).DisposeWith(ControlBindings.Value);

            // LoadCommand yields a bool; only a false result shows the load-failed alert on the
            // main thread.
            this.WhenAnyObservable(x => x.ViewModel.LoadCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async success =>
            {
                if (!success)
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(
                        Activity,
                        Strings.Alert_LoadFailed,
                        Strings.AlertMessage_NetworkErrorCheckConnection,
                        Strings.Common_Ok,
                        null,
                        null,
                        Colors.Orange.ToNative());
                }
            }).DisposeWith(ControlBindings.Value);

            // Values emitted while _save is still null are dropped; later ones are posted to the
            // view's message queue to enable or dim the save item.
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand.IsExecuting).Where(x => _save != null).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isSaving =>
            {
                View.Post(() => _save.SetEnabledWithAlpha(!isSaving));
            }).DisposeWith(ControlBindings.Value);

            // Same pattern as the load handler, showing the save-failed alert when SaveCommand
            // reports false.
            this.WhenAnyObservable(x => x.ViewModel.SaveCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async success =>
            {
                if (!success)
                {
                    await ModalAlertDialog.ShowModalAlertViewAsync(
                        Activity,
                        Strings.Alert_SaveFailed,
                        Strings.AlertMessage_NetworkErrorCheckConnection,
                        Strings.Common_Ok,
                        null,
                        null,
                        Colors.Orange.ToNative());
                }
            }).DisposeWith(ControlBindings.Value);

			// Receives the search string produced by SearchForLocationCommand; a new result
			// arriving while IsSearching is true is ignored.
			this.WhenAnyObservable(_ => _.ViewModel.SearchForLocationCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async locationString =>
			{
                if (!ViewModel.IsSearching)
                {
                    try
                    {
                        // Raising IsLoading also shows the progress bar through the IsLoading
                        // subscription further down.
                        ViewModel.IsSearching = ViewModel.IsLoading = true;


                        var geocoder = new Geocoder(Activity);
                        // Requests at most one match, so only the first geocoder result is ever
                        // used.
                        var results = await geocoder.GetFromLocationNameAsync(locationString, 1);
                        if (results != null && results.Any())
                        {
                            var r = results.First();
                            // A match without both coordinates changes nothing on the Site or the
                            // map.
                            if (r.HasLatitude && r.HasLongitude)
                            {
                                ViewModel.Site.Latitude = r.Latitude;
                                ViewModel.Site.Longitude = r.Longitude;
                                // Missing parts render as empty, and the trim strips leftover
                                // spaces and commas; if every part is null the text " , ,  " trims
                                // to an empty address.
                                ViewModel.Site.Address = $"{r.SubThoroughfare} {r.Thoroughfare}, {r.Locality}, {r.AdminArea} {r.PostalCode}".Trim(' ', ',');
                                ViewModel.ZoomToLocationCommand.Execute(null);
                            }
                        }
                        else
                        {
                            // No match clears everything plotted on the map, while the Site keeps
                            // its previous coordinates.
                            Map.Map.Clear();
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs after success, no match or a swallowed exception, so both flags
                        // always drop back to false.
                        ViewModel.IsSearching = ViewModel.IsLoading = false;
                    }
                }
			}).DisposeWith(ControlBindings.Value);

			this.WhenAnyObservable(x => x.ViewModel.ZoomToLocationCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
			{
                // The map is only updated when latitude and longitude are both present.
                if (ViewModel.Site.Latitude.HasValue)
                {
                    if (ViewModel.Site.Longitude.HasValue)
                    {
                        var position = new LatLng(
                            ViewModel.Site.Latitude.Value,
                            ViewModel.Site.Longitude.Value);

						
                        var marker = new MarkerOptions();
						marker.SetPosition(position);

                        // If the map object is not ready yet, nothing is plotted and the camera
                        // stays put.
                        if (Map.Map == null)
                            return;

                        Map.Map.PlotItems(true, marker);

                        // Builder, position and update are wrapped in using blocks so each is
                        // disposed right after MoveCamera.
                        using (var cameraPositionBuilder = CameraPosition.InvokeBuilder()
                            .Target(position)
							.Zoom((float)MapCalculations.ZoomLevel(2000)))
                        {
                            using (var cameraPosition = cameraPositionBuilder.Build())
                            {
                                using (var update = CameraUpdateFactory.NewCameraPosition(cameraPosition))
                                {
									Map.Map.MoveCamera(update);
                                }
                            }
                        }
                    }
                }
			}).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
                // Removes this screen by popping the hosting fragment manager's back stack.
                FragmentManager.PopBackStack();
            }).DisposeWith(ControlBindings.Value);

            this.WhenAnyObservable(x => x.ViewModel.ViewSiteCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
            {
				// Opens the site container with the Site's project id, site id, name and IsRetail
				// flag as they are when the command fires.
				SwitchToFragment(new SiteContainer(ViewModel.Site.ProjectId, 
				                                       ViewModel.Site.SiteId, 
				                                       ViewModel.Site.Name, ViewModel.Site.IsRetail, true, false));
            }).DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(vm => vm.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
            {
                // Gone rather than Invisible, so the progress bar takes no space while hidden.
                ProgressBar.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
            }).DisposeWith(ControlBindings.Value);

            // Only a toggle turning on writes SiteTypeIndex; unchecking a toggle leaves the index
            // as it was.
            _toggleRetail.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
            {
                if (args.IsChecked)
                {
					ViewModel.SiteTypeIndex = 0;
                }
            }).DisposeWith(ControlBindings.Value);

            _toggleWholesale.Events().CheckedChange.ObserveOn(RxApp.MainThreadScheduler).Subscribe(args =>
            {
                if (args.IsChecked)
                {
					ViewModel.SiteTypeIndex = 1;
				}
			}).DisposeWith(ControlBindings.Value);
			
			// Pushes the index back onto the toggles, so turning one on turns the other off; any
			// value other than 0 or 1 unchecks both. Setting Checked true fires the handler above
			// again, which writes the same index.
			this.WhenAnyValue(vc => vc.ViewModel.SiteTypeIndex).ObserveOn(RxApp.MainThreadScheduler).Subscribe(siteType =>
			{
				_toggleRetail.Checked = siteType == 0;
                _toggleWholesale.Checked = siteType == 1;
			}).DisposeWith(ControlBindings.Value);
        }
    }
}
