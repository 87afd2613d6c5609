/*
 * An Android support fragment shows an estimate's photos in a sticky-header grid, driven by a
 * photo-list view model. Each resume asks the view model to retrieve photos, and every change to
 * the grouped photo collection rebuilds and rebinds the grid adapter. Tapping a grid item or the
 * add-photo menu executes AddEditPhotoCommand. Its results are observed here: the fragment checks
 * camera permission, then switches to the add/edit fragment. The _skipReload flag links the
 * permission flow to OnResume.
 */
namespace ValroNix.Droid.Fragments.Photos
{
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reactive.Linq;
	using System.Threading.Tasks;
	using Android.OS;
	using Android.Support.V4.App;
	using Android.Views;
	using Android.Widget;
	using EightBot.BigBang.Droid.Fragments;
	using EightBot.BigBang.Droid.Extensions;
	using EightBot.BigBang.Extensions;
	using MobileCore.ViewModels.Photos;
	using MobileCore.Enums;
	using Plugin.Permissions;
	using Plugin.Permissions.Abstractions;
	using Adapters;
	using Extensions;
	using MobileCore.Values;
	using EightBot.BigBang.Droid.Views;
	using ReactiveUI;

	public class PhotoList : SupportFragmentBase<MobileCore.ViewModels.Photos.PhotoList>
	{
		private Com.Tonicartos.Widget.Stickygridheaders.StickyGridHeadersGridView _list;
		private ProgressBar _loading;

		private ValroNix.Droid.Adapters.PhotoGridAdapter _listAdapter;

		/// <summary>
		/// Set only while the camera permission check is awaited, so an OnResume in that window
		/// does not re-run RetrievePhotos.
		/// </summary>
		private bool _skipReload = false;

		public PhotoList(int estimateId, PhotoType photoType, int? vehiclePanelId = null, string panelTitle = "")
		{
			ViewModel = new MobileCore.ViewModels.Photos.PhotoList(estimateId, photoType, vehiclePanelId, panelTitle);
		}

		public PhotoList()
		{
		}

        public override void OnResume()
        {
            base.OnResume();
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
            // Reloads on every resume except during the permission check, which keeps the current
            // list in place.
            if (!_skipReload)
            {
                ViewModel.RetrievePhotos.Execute(null);
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The add-photo menu item exists only when the list is scoped to a vehicle panel.
            // Otherwise the menu is left empty.
            if (ViewModel.VehiclePanelId != null)
            {
                Activity.MenuInflater.Inflate(Resource.Menu.photo_list_menu, menu);
            }
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    FragmentManager.PopBackStack();
                    break;
                case Resource.Id.add_photo_menu:
                    ViewModel.AddEditPhotoCommand.Execute(null);
                    break;
            }
            // Handled items still fall through to the base call, so the returned value always
            // comes from the base implementation.
            return base.OnOptionsItemSelected(item);
        }

        public override bool UserVisibleHint {
            get {
                return base.UserVisibleHint;
            }
            set {
                base.UserVisibleHint = value;
                
                // The ViewModel and IsAdded checks avoid touching Activity or the title when the
                // hint is set before the fragment is attached or given a view model.
                if (value && ViewModel != null && IsAdded)
                {
                    Activity.ActionBar.Title = ViewModel.Title;
                }
            }
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            return inflater.Inflate(Resource.Layout.photo_list_fragment, null);
		}

        protected override void SetupUserInterface(View view)
        {
			var noPhotosSaved = view.FindViewById<TextView>(Resource.Id.no_photos_saved);
            noPhotosSaved.Text = Strings.PhotoList_NoPhotosSaved;
            noPhotosSaved.Visibility = ViewStates.Gone;

            _list = view
				.FindViewById<Com.Tonicartos.Widget.Stickygridheaders.StickyGridHeadersGridView>(Resource.Id.photo_list);
			_list.DisposeWith(ControlReferences.Value);
            // Only the All and EstimateLevel photo types get the "no photos" empty view. For other
            // types the text stays Gone even when the grid is empty.
            if (ViewModel.PhotoType == PhotoType.All || ViewModel.PhotoType == PhotoType.EstimateLevel)
			{
                _list.EmptyView = noPhotosSaved;
			} 

            _loading = view
				.FindViewById<ProgressBar>(Resource.Id.loading_indicator);
			_loading.DisposeWith(ControlReferences.Value);
        }

		protected override void BindControls()
		{
			this.WhenAnyObservable(x => x.ViewModel.GroupedEstimatePhotos.Changed)
			 .ObserveOn(RxApp.MainThreadScheduler)
			 .Subscribe(_ =>
			 {
				 // Each Changed notification builds a fresh adapter from a ToList snapshot and
				 // replaces _listAdapter, so later taps resolve against this latest snapshot.
				 _list.Bind(_listAdapter = new PhotoGridAdapter(ViewModel.GroupedEstimatePhotos.ToList(), Activity));
			 })
			 .DisposeWith(ControlBindings.Value);

			// Values produced by AddEditPhotoCommand arrive here as PhotoInformation and start the
			// permission-and-navigate flow.
			this.WhenAnyObservable(x => x.ViewModel.AddEditPhotoCommand)
			 .ObserveOn(RxApp.MainThreadScheduler)
			 .Subscribe(async (photo) =>
			 {
				 await NavigateToAddPhoto(photo);
			 })
			 .DisposeWith(ControlBindings.Value);

			_list.Events().ItemClick
			 .ObserveOn(RxApp.MainThreadScheduler)
			 .Subscribe((args) =>
			 {
				 // The tapped position is resolved through the most recently bound adapter, then
				 // passed to the same command the menu uses.
				 var photo = _listAdapter.PhotoInformationAt(args.Position);
				 ViewModel.AddEditPhotoCommand.Execute(photo);
			 })
			 .DisposeWith(ControlBindings.Value);

            this.WhenAnyValue(x => x.ViewModel.IsLoading)
			 .ObserveOn(RxApp.MainThreadScheduler)
			 .Subscribe((isLoading) =>
			 {
				 _loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
			 })
			 .DisposeWith(ControlBindings.Value);
		}

		private async Task NavigateToAddPhoto(PhotoInformation photo)
		{
			_skipReload = true;
			var cameraGranted = await CheckPermission();
			// The flag is cleared whatever the outcome, so the next ordinary resume reloads again.
			_skipReload = false;

			if (!cameraGranted)
			{
				return;
			}

			// Make sure to start the list over
			ViewModel.InitialLoadComplete = false;

			// When there is no vehicle panel, -1 is passed.
			var fragment = AddEditPhoto.NewInstance(ViewModel.EstimateId, ViewModel.VehiclePanelId ?? -1);

			// The photo and the photo type are stored under these keys before the switch,
			// alongside the new fragment's arguments.
			SavePassingObject("currentPhoto", photo);
			SavePassingObject("photoType", ViewModel.PhotoType);
			SwitchToFragment(fragment, fragment.Arguments);
		}

		private async Task<bool> CheckPermission()
		{
			try
			{
				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

				if (status != PermissionStatus.Granted)
				{
					// The explanatory alert is awaited first, so the system request only appears
					// after the user dismisses it.
					if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
					{
						await ModalAlertDialog.ShowModalAlertViewAsync(Activity, "Error", "Camera permission is required", Strings.Common_Ok);
					}

					var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
					// The result of the request replaces the earlier status, so a denial returns
					// false.
					status = results[Permission.Camera];
				}

				return status == PermissionStatus.Granted;
			}
			catch (Exception)
			{
			}
			// Any exception during the check or the request counts as not granted, and
			// NavigateToAddPhoto returns without navigating.
			return false;
		}

	}
}
