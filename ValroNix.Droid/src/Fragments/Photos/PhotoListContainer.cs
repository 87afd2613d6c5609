/*
 * Shows an estimate's photos across four pages (Standard, RelatedDamage, UnrelatedDamage and
 * Panel) in a ViewPager kept in step with action bar tabs. A nested FragmentStatePagerAdapter
 * builds one PhotoList per type up front and hands out those same instances by position.
 * BindControls attaches the adapter and listens for page changes, which records the position in
 * currentTab and refreshes the menu. OnResume rebuilds the tabs, restores that position and then
 * runs the camera permission check, and OnPause removes the tabs again. The view model supplies
 * the estimate id and the action bar title.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using EightBot.BigBang.Droid.Extensions;
using EightBot.BigBang.Droid.Fragments;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Estimates;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.Photos;
using System.Reactive.Linq;
using EightBot.BigBang.Droid.Views;
using ValroNix.MobileCore.Enums;
using System.Threading.Tasks;
using ValroNix.MobileCore.Values;



namespace ValroNix.Droid.Fragments.Photos
{
    /// <summary>
    /// Hosts four photo lists in a ViewPager, mirrored by action bar tabs, and asks for camera
    /// permission on resume, once per fragment instance.
    /// </summary>
    class PhotoListContainer : SupportFragmentBase<PhotoContainer>
	{
		/// <summary>
		/// Maps pager positions 0 to 3 to PhotoList fragments, each created once in the constructor
		/// with the estimate id and one photo type; any other position gets null.
		/// </summary>
		class PhotoListContainerAdapter : FragmentStatePagerAdapter
		{
			/// <summary>
			/// Has to match the four cases in GetItem and the four tabs that OnResume adds.
			/// </summary>
			const int TabCount = 4;
			int _estimateId;
			PhotoList standardPhotoList;
			PhotoList relatedDamagePhotoList;
			PhotoList unrelatedDamagePhotoList;
			PhotoList panelPhotoList;
			public PhotoListContainerAdapter (int estimateId, Android.Support.V4.App.FragmentManager manager) : base (manager)
			{
				_estimateId = estimateId;

				standardPhotoList = new PhotoList (_estimateId, PhotoType.Standard, null);
				relatedDamagePhotoList = new PhotoList (_estimateId, PhotoType.RelatedDamage, null);
				unrelatedDamagePhotoList = new PhotoList (_estimateId, PhotoType.UnrelatedDamage, null);
				panelPhotoList = new PhotoList (_estimateId, PhotoType.Panel, null);
			}


			public override int Count {
				get {
					return TabCount;
				}
			}

			public override Android.Support.V4.App.Fragment GetItem (int position)
			{
				switch (position)
				{
				case 0:
					return standardPhotoList;
				case 1:
					return relatedDamagePhotoList;
				case 2:
					return unrelatedDamagePhotoList;
				case 3:
					return panelPhotoList;
				}
				return null;
			}
		}

		ViewPager contactContainer;
		PhotoListContainerAdapter contactAdapter;
		/// <summary>
		/// Last selected page, written by the PageSelected handler and applied again in OnResume
		/// after the tabs are rebuilt; it starts at 0, the Standard page.
		/// </summary>
		int currentTab;
		/// <summary>
		/// Set to true before any dialog or request runs, so a denial followed by another resume
		/// does not prompt again.
		/// </summary>
		bool cameraPermissionRequested;

		public PhotoListContainer(int estimateId) : base()
        {
			ViewModel = new PhotoContainer (estimateId);
		}

		/// <summary>
		/// Leaves ViewModel unset; BindControls reads ViewModel.EstimateId, so one must be assigned
		/// before it runs.
		/// </summary>
		public PhotoListContainer() {}

        public override async void OnResume()
        {
            base.OnResume();

			Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
			// Tab navigation is switched on here and back to Standard in OnPause, so the tabs show
			// only while this fragment is resumed.
			Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

			// Tabs are added in the same order as the adapter's positions, so tab index and page
			// index agree.
			ActionBar.Tab standardPhotoTab = contactContainer.GetViewPageTab (Activity.ActionBar, Strings.PhotosList_Standard);
			Activity.ActionBar.AddTab (standardPhotoTab);

			ActionBar.Tab relatedDamageTab = contactContainer.GetViewPageTab (Activity.ActionBar, Strings.PhotosList_RelatedDamage);
			Activity.ActionBar.AddTab (relatedDamageTab);

			ActionBar.Tab unrelatedDamageTab = contactContainer.GetViewPageTab (Activity.ActionBar, Strings.PhotosList_UnrelatedDamage);
			Activity.ActionBar.AddTab (unrelatedDamageTab);

			ActionBar.Tab panelTab = contactContainer.GetViewPageTab (Activity.ActionBar, Strings.PhotosList_Panel);
			Activity.ActionBar.AddTab (panelTab);

			HasOptionsMenu = true;

			// Brings the pager back to the page last seen before the pause; for example, a
			// currentTab of 2 reopens on UnrelatedDamage.
			if (contactContainer != null)
				contactContainer.CurrentItem = currentTab;

            // OnResume is async void, so control goes back to its caller at the first await inside
            // the check, after the tabs are in place.
            await CheckPermission();
        }

	    private async Task CheckPermission()
	    {
	        // Any exception from the permission plugin or the dialog is caught and discarded, so
	        // none escapes into the async void OnResume.
	        try
	        {
	            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
	            // The rationale dialog and the system request run only when the permission is not
	            // already granted and has not yet been requested by this fragment.
	            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted && !cameraPermissionRequested)
	            {
	                cameraPermissionRequested = true;
	                // When Android asks for a rationale, the modal alert is awaited before the
	                // system request, so the explanation comes first.
	                var shouldExplainPermission = await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Camera);
	                if (shouldExplainPermission && status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
	                {
	                    await EightBot.BigBang.Droid.Views.ModalAlertDialog.ShowModalAlertViewAsync(Activity,
	                        "Error",
	                        "Camera permission is required",
	                        Strings.Common_Ok,
	                        null,
	                        null);
	                }

	                var result = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera);
	                // The result is indexed by Camera because that is the only permission
	                // requested.
	                status = result[Plugin.Permissions.Abstractions.Permission.Camera];
	            }
	        }

	        catch (Exception)
	        {

	        }
        }

        public override void OnPause()
        {
            base.OnPause();

            // Clearing the tabs here pairs with OnResume adding them, so repeated pause and resume
            // cycles do not pile up duplicate tabs.
            Activity.ActionBar.RemoveAllTabs();
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = inflater.Inflate(Resource.Layout.PhotoListContainerFragment, null);

            base.OnCreateView(inflater, container, savedInstanceState);

            return v;
        }

        public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate (Resource.Menu.PhotoListToolbarMenu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu (IMenu menu)
        {
            // CreateReport is hidden on Standard (0) and Panel (3) and shown on the two damage
            // pages (1, 2) and any other position. Swiping from page 0 to page 1 fires
            // PageSelected, which invalidates the menu and brings this method back with 1, showing
            // the item.
            switch (contactContainer.CurrentItem) {
			case 0:
			case 3:
				menu.FindItem (Resource.Id.CreateReport).SetVisible (false);
				break;
			case 1:
			case 2:
				menu.FindItem (Resource.Id.CreateReport).SetVisible (true);
				break;
			default:
				menu.FindItem (Resource.Id.CreateReport).SetVisible (true);
				break;
			}
        }

        protected override void SetupUserInterface(View view)
        {
            contactContainer = view.FindViewById<ViewPager>(Resource.Id.PhotoListContainerPager);

			// With four pages, a limit of 4 keeps every page alive off screen, since none is more
			// than 3 positions from the current one, so switching tabs does not rebuild a
			// PhotoList.
			contactContainer.OffscreenPageLimit = 4;
		}

		protected override void BindControls ()
		{
            this.OneWayBind (this.ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title)
                .DisposeWith (ControlBindings);

			// ChildFragmentManager is used because the page fragments live inside this fragment
			// rather than directly in the activity.
			contactContainer.Bind(new PhotoListContainerAdapter (ViewModel.EstimateId, ChildFragmentManager))
                .DisposeWith (ControlBindings);

			Observable.FromEventPattern<EventHandler<ViewPager.PageSelectedEventArgs>, ViewPager.PageSelectedEventArgs> (
				x => contactContainer.PageSelected += x, x => contactContainer.PageSelected -= x)
				.Subscribe (args => {
					// Invalidating makes OnPrepareOptionsMenu run again for the newly selected
					// page.
					Activity.InvalidateOptionsMenu ();
					currentTab = args.EventArgs.Position;

					// Keeps the tab strip in step after a swipe: the matching tab is selected only
					// when the action bar shows a different one, and when they already match
					// nothing is selected again.
					if(args.EventArgs.Position != Activity.ActionBar.SelectedTab.Position)
						Activity.ActionBar.SelectTab(Activity.ActionBar.GetTabAt (args.EventArgs.Position));
				}).DisposeWith (ControlBindings);
		}
	}
}
