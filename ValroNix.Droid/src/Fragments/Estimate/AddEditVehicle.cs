/*
 * Hosts the add/edit vehicle form as an Android support fragment on top of the shared
 * AddEditVehicle view model. Each constructor builds the view model from a vehicle id, a scoped id
 * with optional project and site, or a VIN, and mirrors those inputs into Arguments. OnCreate uses
 * those Arguments to rebuild the view model when the fragment was created empty.
 * SetupUserInterface looks up the controls and BindControls then wires them to view model
 * properties and commands. Those bindings cover barcode scanning of the VIN, the duplicate-VIN
 * prompt and back-stack navigation.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using System.Linq;
using Android.Support.V4.App;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ReactiveUI;
using System.Reactive.Linq;
using ValroNix.MobileCore.Values;
using Barcode = ZXing.Mobile;
using EightBot.BigBang.Droid.Extensions;
using ValroNix.Droid.Adapters;
using EightBot.BigBang.Droid.Enums;
using EightBot.BigBang.Extensions;
using ZXing.Mobile;
using ZXing;
using Android.Widget;
using EightBot.BigBang.Droid.Views;
using EightBot.Droid.FloatLabeledEditText;
using Android.Content.Res;
using Android.Text;
using Android.Graphics;
using Android.Views.InputMethods;

namespace ValroNix.Droid.Fragments.Estimate
{
    /// <summary>
    /// Fragment over the shared AddEditVehicle view model; the names are qualified because this
    /// class shares its name with the view model type.
    /// </summary>
    public class AddEditVehicle : EightBot.BigBang.Droid.Fragments.SupportFragmentBase<MobileCore.ViewModels.Vehicles.AddEditVehicle>
    {
        private FloatLabeledEditText VIN;
        private FloatLabeledEditText Year;
        private FloatLabeledEditText Plate;
        private FloatLabeledEditText Stock;
        private FloatLabeledEditText JOB;
        private FloatLabeledEditText State;
        private FloatLabeledEditText Mileage;

        private Button ScanVin;
        private Button Save;
        private ImageButton Decode;

        private Spinner Color;
        private Spinner VehicleType;
        private Spinner Make;
        private Spinner Model;
        private ProgressBar Loading;

        /// <summary>
        /// Keys into the Arguments bundle; the constructors write them and OnCreate reads them back
        /// to recreate the same view model.
        /// </summary>
        private const string VehicleIdKey = "vehicleId";
        private const string ScopedKey = "scoped";
        private const string ProjectKey = "project";
        private const string SiteKey = "site";
        private const string VinKey = "vin";

        /// <summary>
        /// Edits an existing vehicle by id, or whatever the view model does for that id; loading
        /// starts immediately, before any view exists.
        /// </summary>
        public AddEditVehicle(int vehicleId)
        {
            ViewModel = new MobileCore.ViewModels.Vehicles.AddEditVehicle(vehicleId);
            Arguments = new Bundle();
            Arguments.PutInt(VehicleIdKey, vehicleId);

            ViewModel.LoadCommand.ExecuteIfCan();
        }

        /// <summary>
        /// Scoped variant: ScopedKey is set to true so OnCreate picks this overload, and project or
        /// site are written only when present, so a null survives as a missing key.
        /// </summary>
        public AddEditVehicle(int vehicleId, int? project, int? site)
        {
            ViewModel = new MobileCore.ViewModels.Vehicles.AddEditVehicle(vehicleId, project, site);
            Arguments = new Bundle();
            Arguments.PutInt(VehicleIdKey, vehicleId);
            Arguments.PutBoolean(ScopedKey, true);
            if (project.HasValue)
                Arguments.PutInt(ProjectKey, project.Value);
            if (site.HasValue)
                Arguments.PutInt(SiteKey, site.Value);

            ViewModel.LoadCommand.ExecuteIfCan();
        }

        /// <summary>
        /// VIN-only variant; only VinKey is stored, so OnCreate recognises it before checking the
        /// other keys.
        /// </summary>
        public AddEditVehicle(string vin)
        {
            ViewModel = new MobileCore.ViewModels.Vehicles.AddEditVehicle(vin);
            Arguments = new Bundle();
            Arguments.PutString(VinKey, vin);

            ViewModel.LoadCommand.ExecuteIfCan();
        }

        /// <summary>
        /// Parameterless constructor leaves ViewModel unset; OnCreate rebuilds it from the
        /// arguments before BindControls runs.
        /// </summary>
        public AddEditVehicle()
        {

        }

        /// <summary>
        /// Rebuilds the view model only when none exists, such as after the parameterless
        /// constructor, before the base class binds anything.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            if (ViewModel == null && Arguments != null)
            {
                // Order matters: VinKey wins, then ScopedKey, then a plain id. GetBoolean yields
                // false when ScopedKey is absent. For example, Arguments {vehicleId=5,
                // scoped=true, site=3} becomes AddEditVehicle(5, null, 3).
                if (Arguments.ContainsKey(VinKey))
                    ViewModel = new MobileCore.ViewModels.Vehicles.AddEditVehicle(Arguments.GetString(VinKey));
                else if (Arguments.GetBoolean(ScopedKey))
                    ViewModel = new MobileCore.ViewModels.Vehicles.AddEditVehicle(Arguments.GetInt(VehicleIdKey),
                        Arguments.ContainsKey(ProjectKey) ? Arguments.GetInt(ProjectKey) : (int?)null,
                        Arguments.ContainsKey(SiteKey) ? Arguments.GetInt(SiteKey) : (int?)null);
                else if (Arguments.ContainsKey(VehicleIdKey))
                    ViewModel = new MobileCore.ViewModels.Vehicles.AddEditVehicle(Arguments.GetInt(VehicleIdKey));

                // If no known key was found the view model stays null and no load is started.
                if (ViewModel != null)
                    ViewModel.LoadCommand.ExecuteIfCan();
            }

            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Resets MaintainBindings to false on every resume; the scan handler sets it back to true
        /// just before opening the camera.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            HasOptionsMenu = true;
            MaintainBindings = false;
        }

        /// <summary>
        /// Inflates the form menu through the activity's inflater rather than the one passed in,
        /// then lets the base add its items.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            Activity.MenuInflater.Inflate(ValroNix.Droid.Resource.Menu.form_with_delete_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Only the save item is handled here and it runs SaveVehicleCommand if it can execute;
        /// every other item falls through to the base.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.save_button:
                    ViewModel.SaveVehicleCommand.ExecuteIfCan();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The layout is inflated without a parent. The base call still runs, but the view returned
        /// is the one inflated here.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.add_edit_vehicle_fragment, null);

            base.OnCreateView(inflater, container, savedInstanceState);   
            return view;
        }

        /// <summary>
        /// Every lookup is registered with ControlReferences through DisposeWith so the references
        /// are released together.
        /// </summary>
        protected override void SetupUserInterface(View view)
        {
            Save = view.FindViewById<Button>(Resource.Id.save_button).DisposeWith(ControlReferences.Value);

            ScanVin = view.FindViewById<Button>(Resource.Id.scan_vin_button).DisposeWith(ControlReferences.Value);

            VIN = view.FindViewById<FloatLabeledEditText>(Resource.Id.floatlabel_vin).DisposeWith(ControlReferences.Value);
            // SetFilters replaces the field's filter list, leaving the all-caps filter as the only
            // one, so a typed or pasted VIN shows upper case.
            VIN.SetFilters(new IInputFilter[] { new InputFilterAllCaps() });

            Year = view.FindViewById<FloatLabeledEditText>(Resource.Id.floatlabel_year).DisposeWith(ControlReferences.Value);

            Make = view.FindViewById<Spinner>(Resource.Id.make_spinner).DisposeWith(ControlReferences.Value);

            Model = view.FindViewById<Spinner>(Resource.Id.model_spinner).DisposeWith(ControlReferences.Value);

            Plate = view.FindViewById<FloatLabeledEditText>(Resource.Id.floatlabel_plate).DisposeWith(ControlReferences.Value);

            State = view.FindViewById<FloatLabeledEditText>(Resource.Id.state_floatlabel).DisposeWith(ControlReferences.Value);

            Stock = view.FindViewById<FloatLabeledEditText>(Resource.Id.floatlabel_stock).DisposeWith(ControlReferences.Value);

            JOB = view.FindViewById<FloatLabeledEditText>(Resource.Id.floatlabel_job).DisposeWith(ControlReferences.Value);

            Color = view.FindViewById<Spinner>(Resource.Id.color_spinner).DisposeWith(ControlReferences.Value);

            VehicleType = view.FindViewById<Spinner>(Resource.Id.vehicle_type_spinner).DisposeWith(ControlReferences.Value);

            Decode = view.FindViewById<ImageButton>(Resource.Id.decode_button).DisposeWith(ControlReferences.Value);
            // Gives the decode button an orange-to-grey touch highlight, also disposed with the
            // control references.
            Decode.AddTouchHighlight(Splat.ColorExtensions.ToNative(Colors.Orange), Splat.ColorExtensions.ToNative(Colors.LightGray), 200).DisposeWith(ControlReferences.Value);
            // Starts disabled; the DecodeEnabled subscription in BindControls sets the real state
            // once bindings exist.
            Decode.Enabled = false;

            Mileage = view.FindViewById<FloatLabeledEditText>(Resource.Id.floatlabel_mileage).DisposeWith(ControlReferences.Value);

            Loading = view.FindViewById<ProgressBar>(Resource.Id.loading).DisposeWith(ControlReferences.Value);

            // Plate, State and Stock also get the all-caps filter; Plate and Stock additionally
            // ask the keyboard for capital letters.
            Plate.SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
            Plate.InputType = InputTypes.TextFlagCapCharacters;
            State.SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
            Stock.InputType = InputTypes.TextFlagCapCharacters;
            Stock.SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
            Stock.InputType = InputTypes.TextFlagCapCharacters;

        }

        /// <summary>
        /// Runs after SetupUserInterface, so every control field is already assigned; all bindings
        /// and subscriptions are added to ControlBindings.
        /// </summary>
        protected override void BindControls()
        {
            this.OneWayBind(ViewModel, vm => vm.Title, c => c.Activity.ActionBar.Title).DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Vehicle.Vin, c => c.VIN.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Vehicle.Year, c => c.Year.Text).DisposeWith(ControlBindings.Value);
            this.OneWayBind(ViewModel, vm => vm.ModelsEnabled, c => c.Model.Enabled).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Vehicle.Plate, c => c.Plate.Text).DisposeWith(ControlBindings.Value);

            this.Bind(ViewModel, vm => vm.Vehicle.State, c => c.State.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Vehicle.Stock, c => c.Stock.Text).DisposeWith(ControlBindings.Value);
            this.Bind(ViewModel, vm => vm.Vehicle.JobNumber, c => c.JOB.Text).DisposeWith(ControlBindings.Value);
            // Mileage binds to MileageField on the view model, not to a property of Vehicle.
            this.Bind(ViewModel, vm => vm.MileageField, c => c.Mileage.Text).DisposeWith(ControlBindings.Value);

            // Each spinner binding takes the items, a setter run on selection, a predicate that
            // finds the item matching the current value, the label text and an observable of that
            // value. Clearing the color selection stores an empty string, while Make and Model
            // below store null.
            Color.Bind(ViewModel.VehicleColorsForDisplay, x => ViewModel.Vehicle.Color = x != null ? x.Name : string.Empty, x => ViewModel != null && ViewModel.Vehicle != null && ViewModel.Vehicle.Color != null && x != null && ViewModel.Vehicle.Color.Equals(x.Name), x => x.Name, this.WhenAnyValue(x => x.ViewModel.Vehicle.Color), "Color", false, Android.Graphics.Color.Transparent).DisposeWith(ControlBindings.Value);
            // Clearing the type selection resets both the id to 0 and the text to empty so the two
            // stay consistent; a selection copies both from the chosen item, and matching is by
            // id.
            VehicleType.Bind(ViewModel.VehicleTypesForDisplay,
                             x => { if (x == null) { ViewModel.Vehicle.VehicleTypeId = 0; ViewModel.Vehicle.VehicleTypeField = string.Empty; } else { ViewModel.Vehicle.VehicleTypeId = x.VehicleTypeId; ViewModel.Vehicle.VehicleTypeField = x.Name; } },
                             x => x != null && x.VehicleTypeId.Equals(ViewModel.Vehicle.VehicleTypeId), 
                             x => x.Name,
                             this.WhenAnyValue(x => x.ViewModel.Vehicle.VehicleTypeId), "Vehicle Type", true, Splat.ColorExtensions.ToNative(Colors.Orange)).DisposeWith(ControlBindings.Value);
            // Make and Model match items by name against the current Vehicle value.
            Make.Bind(ViewModel.VehicleMakesForDisplay, x => ViewModel.Vehicle.Make = x != null ? x.Name : null, x => x.Name.Equals(ViewModel.Vehicle.Make), x => x.Name, this.WhenAnyValue(x => x.ViewModel.Vehicle.Make), "Make", false, Android.Graphics.Color.Transparent).DisposeWith(ControlBindings.Value);
            Model.Bind(ViewModel.VehicleModelsForDisplay, x => ViewModel.Vehicle.Model = x != null ? x.Name : null, x => x.Name.Equals(ViewModel.Vehicle.Model), x => x.Name, this.WhenAnyValue(x => x.ViewModel.Vehicle.Model), "Model", false, Android.Graphics.Color.Transparent).DisposeWith(ControlBindings.Value);

            // The chained assignment sets Focusable, Clickable and Enabled to the same flag, so a
            // locked type spinner cannot be focused or tapped.
            this.WhenAnyValue(x => x.ViewModel.CanChangeType).ObserveOn(RxApp.MainThreadScheduler).Subscribe(canChangeType =>
            {
                VehicleType.Focusable =
                VehicleType.Clickable = 
                VehicleType.Enabled = canChangeType;
                
            }).DisposeWith(ControlBindings.Value);

            // Each change of IsLoading hides the keyboard; while loading, the progress bar shows
            // and scanning is disabled so a scan cannot start mid-load.
            this.WhenAnyValue(x => x.ViewModel.IsLoading).ObserveOn(RxApp.MainThreadScheduler).Subscribe(isLoading =>
            {
                Utilities.DismissKeyboard(this);
                
                Loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;
                ScanVin.Enabled = !isLoading;

            }).DisposeWith(ControlBindings.Value);

            this.BindCommand(ViewModel, vm => vm.ScanVinCommand, c => c.ScanVin).DisposeWith(ControlBindings.Value);
            this.BindCommand(ViewModel, vm => vm.DecodeVinForVehicle, c => c.Decode).DisposeWith(ControlBindings.Value);

            // Besides toggling Enabled, a disabled decode button is dimmed to 40% opacity as a
            // visual cue.
            this.WhenAnyValue(x => x.ViewModel.DecodeEnabled).ObserveOn(RxApp.MainThreadScheduler).Subscribe(decodeEnabled =>
            {
                Decode.Enabled = decodeEnabled;
                Decode.Alpha = decodeEnabled ? 1.0f : 0.4f;
            }).DisposeWith(ControlBindings.Value);

            // Each value from NavigateBackCommand hides the keyboard and pops one back-stack
            // entry.
            this.WhenAnyObservable(x => x.ViewModel.NavigateBackCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(result => 
            {
                Utilities.DismissKeyboard(this);
                FragmentManager.PopBackStack();
            }).DisposeWith(ControlBindings.Value);

            // Re-enables the scan button first. Of the dialog's choices, only RightButton runs
            // ViewEstimateWithIdByVinCommand with the current VIN; any other choice just closes
            // the dialog.
            this.WhenAnyObservable(x => x.ViewModel.DuplicateVinFoundCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async exception => 
            {
                ScanVin.Enabled = true;

                var result = await ModalAlertDialog.ShowModalAlertViewAsync(Activity, Strings.Exception_DuplicateVinTitle, Strings.Exception_DuplicateVin, Strings.Common_Yes, null, Strings.Common_No, Splat.ColorExtensions.ToNative(Colors.Orange));

                if (result == SelectedModalAlertViewButton.RightButton)
                    ViewModel.ViewEstimateWithIdByVinCommand.Execute(ViewModel.Vehicle.Vin);
            }).DisposeWith(ControlBindings.Value);

            // Subscribed directly on the command, not through WhenAnyObservable, so it follows the
            // view model present when bindings were made. It puts the VIN into the search filter
            // of the first fragment if that is an EstimateList, then pops two back-stack entries
            // synchronously.
            ViewModel.ViewEstimateWithIdByVinCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(vin => 
            {
                var list = FragmentManager.Fragments[0] as EstimateList;
                if (list != null)
                    list.ViewModel.SearchBarFilter = vin;

                FragmentManager.PopBackStackImmediate();
                FragmentManager.PopBackStackImmediate();
            }).DisposeWith(ControlBindings.Value);

            // Shows a failure toast when a scanned value is null or empty; other values produce no
            // UI here.
            this.WhenAnyObservable(x => x.ViewModel.VinScannedCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async vin => 
            {
                if (string.IsNullOrEmpty(vin))
                    Toast.MakeText(Activity, Strings.Exception_ScanFailed, ToastLength.Long).Show();
            }).DisposeWith(ControlBindings.Value);

            // MaintainBindings is set to true before the scanner activity opens, and OnResume sets
            // it back to false when the fragment returns.
            this.WhenAnyObservable(x => x.ViewModel.ScanVinCommand).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ =>
            {
                try
                {
                    MaintainBindings = true;

                    // Tries CODE_39, CODE_128, DATA_MATRIX and QR codes. The camera callback picks
                    // the widest available resolution and returns null when the list is empty.
                    var options = new MobileBarcodeScanningOptions
                    {
                        TryHarder = true,
                        PossibleFormats = new System.Collections.Generic.List<BarcodeFormat> {
                            BarcodeFormat.CODE_39,
                            BarcodeFormat.CODE_128,
                            BarcodeFormat.DATA_MATRIX,
                            BarcodeFormat.QR_CODE 
                        },
                        AutoRotate = true,
                        CameraResolutionSelector = availableResolutions =>
                        {
                            return availableResolutions.OrderByDescending(x => x.Width).FirstOrDefault();
                        }
                    };

                    var result = await new MobileBarcodeScannerCustom()
                                    .Scan(Activity, options);

                    // Empty or cancelled scans leave the VIN untouched.
                    if (result != null && !string.IsNullOrEmpty(result.Text))
                    {
                        var scanResult = result.Text;

                        // For a QR code, only the text before the first comma is kept:
                        // "ABC123,XYZ" becomes "ABC123". A comma at index 0 fails the > 0 test, so
                        // the whole text is kept.
                        if (result.BarcodeFormat == BarcodeFormat.QR_CODE && scanResult.IndexOf(',') > 0)
                            scanResult = scanResult.Substring(0, scanResult.IndexOf(','));

                        // The VIN is written to the vehicle directly and the same value is then
                        // passed to VinScannedCommand.
                        ViewModel.Vehicle.Vin = scanResult;
                        ViewModel.VinScannedCommand.Execute(scanResult);
                    }
                }
                catch (Exception e)
                {
                }
            }).DisposeWith(ControlBindings.Value);

            // Pressing Next on the VIN keyboard moves focus to the vehicle type spinner and opens
            // it with PerformClick.
            VIN.Events().EditorAction.Subscribe(args => 
            {
                if (args.ActionId == ImeAction.Next)
                {
                    VehicleType.RequestFocus();
                    VehicleType.PerformClick();
                }
            }).DisposeWith(ControlBindings.Value);
        }
    }
}
