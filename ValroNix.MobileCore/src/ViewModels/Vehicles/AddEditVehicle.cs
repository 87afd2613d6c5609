/*
 * A view model for creating or editing a vehicle, which also links the saved vehicle to the
 * estimate held in the repository's current estimates menu. Initialize creates the Vehicle and the
 * display lists. RegisterObservables then wires the commands and the reactive links between
 * fields, so it must run after Initialize. LoadCommand fills colour, type and make lists and, for
 * a positive VehicleId, copies the stored vehicle onto Vehicle. Changes to Vehicle.Make reload the
 * model list, VIN scanning fills in the vehicle's identity fields, and SaveVehicleCommand
 * validates, saves and then creates, links or invalidates an estimate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using FluentValidation.Results;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Validators.Vehicles;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.Values;


namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    public class AddEditVehicle : ViewModelBase<AddEditVehicle>
    {
        #region Constants

        /// <summary>
        /// Both bounds are 17, so a scanned VIN is accepted only when its formatted length is
        /// exactly 17.
        /// </summary>
        private const int MinimumVinLength = 17;

        private const int MaximumVinLength = 17;

        #endregion  
        #region Properties

        /// <summary>
        /// Returned by Validator, which IsValid runs against this whole view model rather than just
        /// the Vehicle.
        /// </summary>
        private readonly AddEditVehicleValidator _createNewVehicleValidator = new AddEditVehicleValidator();

        private int? _projectId;

        /// <summary>
        /// Copied onto the estimate that SaveVehicleCommand creates or links, together with SiteId.
        /// </summary>
        public int? ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        private int? _siteId;

        public int? SiteId
        {
            get { return _siteId; }
            set { this.RaiseAndSetIfChanged(ref _siteId, value); }
        }

        private bool _vinScanning;

        public bool VinScanning
        {
            get { return _vinScanning; }
            set { this.RaiseAndSetIfChanged(ref _vinScanning, value); }
        }

        private int _vehicleId;

        /// <summary>
        /// A value above zero makes LoadCommand fetch and apply that stored vehicle; zero or less
        /// leaves the new empty Vehicle as it is.
        /// </summary>
        public int VehicleId
        {
            get { return _vehicleId; }
            set { this.RaiseAndSetIfChanged(ref _vehicleId, value); }
        }

        private string _mileageField;

        /// <summary>
        /// Text mirror of Vehicle.Mileage, kept in step in both directions by subscriptions in
        /// RegisterObservables.
        /// </summary>
        public string MileageField
        {
            get { return _mileageField; }
            set { this.RaiseAndSetIfChanged(ref _mileageField, value); }
        }

        private string _makeField;

        public string MakeField
        {
            get { return _makeField; }
            set { this.RaiseAndSetIfChanged(ref _makeField, value); }
        }

        private string _modelField;

        public string ModelField
        {
            get { return _modelField; }
            set { this.RaiseAndSetIfChanged(ref _modelField, value); }
        }

        private Vehicle _vehicle;

        /// <summary>
        /// Created in Initialize and kept as the same instance afterwards; loading and scanning
        /// write into its properties instead of replacing it.
        /// </summary>
        public Vehicle Vehicle
        {
            get { return _vehicle; }
            set { this.RaiseAndSetIfChanged(ref _vehicle, value); }
        }

        private bool _canChangeType;

        /// <summary>
        /// Set by LoadCommand from the current estimate's price and supplement.
        /// </summary>
        public bool CanChangeType
        {
            get { return _canChangeType; }
            set { this.RaiseAndSetIfChanged(ref _canChangeType, value); }
        }

        public ReactiveList<VehicleMake> VehicleMakesForDisplay { get; private set; }

        /// <summary>
        /// Rebuilt each time Vehicle.Make changes to a new non-empty value; its count drives
        /// ModelsEnabled.
        /// </summary>
        public ReactiveList<VehicleModel> VehicleModelsForDisplay { get; private set; }

        public ReactiveList<VehicleType> VehicleTypesForDisplay { get; private set; }

        public ReactiveList<VehicleColor> VehicleColorsForDisplay { get; private set; }

        private ObservableAsPropertyHelper<bool> _decodeEnabled;

        /// <summary>
        /// True while Vehicle.Vin is non-empty and at least MinimumVinLength characters long.
        /// </summary>
        public bool DecodeEnabled
        {
            get { return _decodeEnabled.Value; }
        }

        private ObservableAsPropertyHelper<bool> _modelsEnabled;

        public bool ModelsEnabled
        {
            get { return _modelsEnabled.Value; }
        }


        public override string Title
        {
            get { return string.Empty; }
        }

        public override AbstractValidator<AddEditVehicle> Validator
        {
            get { return _createNewVehicleValidator; }
        }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<bool> SaveVehicleCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> ScanVinCommand { get; private set; }

        public ReactiveCommand<string> VinScannedCommand { get; private set; }

        public ReactiveCommand<Unit> ResetVinCommand { get; private set; }

        public ReactiveCommand<Unit> DuplicateVinFoundCommand { get; private set; }

        public ReactiveCommand<string> ViewEstimateWithIdByVinCommand { get; private set; }

        public ReactiveCommand<Unit> DecodeVinForVehicle { get; private set; }

        #endregion
        #region Initialization

        /// <summary>
        /// Only stores the id; the load itself happens when LoadCommand runs.
        /// </summary>
        public AddEditVehicle(int vehicleId)
        {
            VehicleId = vehicleId;
        }

        public AddEditVehicle(string vin)
        {
            Vehicle.Vin = vin;
        }

        public AddEditVehicle(int vehicleId, int? projectId, int? siteId)
        {
            VehicleId = vehicleId;
            ProjectId = projectId;
            SiteId = siteId;
        }

        /// <summary>
        /// Must run before RegisterObservables, which subscribes to Vehicle and
        /// VehicleModelsForDisplay.
        /// </summary>
        protected override void Initialize()
        {
            CanChangeType = true;

            Vehicle = new Vehicle();

            VehicleMakesForDisplay = new ReactiveList<VehicleMake>();
            VehicleModelsForDisplay = new ReactiveList<VehicleModel>();

            VehicleTypesForDisplay = new ReactiveList<VehicleType>();
            VehicleColorsForDisplay = new ReactiveList<VehicleColor>();
        }

        #endregion
        #region Setup

        protected override void RegisterObservables()
        {
            // Vehicle.IsValid only serves as a trigger here: the result comes from the view
            // model's own Validator, and it is forced false while IsLoading is true.
            this.WhenAnyValue(v => v.Vehicle.IsValid, l => l.IsLoading, (v, isLoading) => (!isLoading && Validator.Validate(this).IsValid)).ToProperty(this, v => v.IsValid, out _isValid,false);

            // Returns true only when the vehicle was saved and the estimate step finished; a
            // failed validation or a null save result returns false.
            SaveVehicleCommand = ReactiveCommand.CreateAsyncTask(async obj =>
             {
                 try
                 {
                     IsLoading = true;

                     var cancellationTokenSource = new CancellationTokenSource();

                     // Validate the Vehicle
                     var validationResult = Vehicle.Validator.Validate(Vehicle);
                     if (!validationResult.IsValid)
                     {
                         // Only the first validation error is shown, even when several rules
                         // failed.
                         await UserError.Throw(new UserError("Invalid Vehicle Information",
                                                   validationResult.Errors.FirstOrDefault().ErrorMessage));
                         return false;
                     }

                     var savedVehicle = await ValroNixRepository.Current.SaveVehicleAsync(Vehicle, cancellationTokenSource.Token);

                     if (savedVehicle != null)
                     {
                         // Three cases follow. For example, EstimateId 12 with VehicleId 0 links
                         // the vehicle to estimate 12; a null or 0 EstimateId creates a new
                         // estimate; EstimateId 12 with VehicleId 5 only drops the cached
                         // estimate.
                         var current = ValroNixRepository.Current.CurrentEstimatesMenu;

                         // There is no linked Vehicle, so link it
                         if (current.EstimateId != null && current.EstimateId > 0 && current.VehicleId == 0)
                         {
                             // The estimate details are loaded, given the saved vehicle's id plus
                             // ProjectId and SiteId, and saved again; the returned EstimateId is
                             // written back to the menu.
                             var estimateDetails = await ValroNixRepository.Current.GetEstimateDetailInformationAsync((int)current.EstimateId, cancellationTokenSource.Token, false);

                             estimateDetails.VehicleId = savedVehicle.VehicleId;
                             estimateDetails.ProjectId = ProjectId;
                             estimateDetails.SiteId = SiteId;

                             estimateDetails = await ValroNixRepository.Current.SaveEstimateAsync(estimateDetails, cancellationTokenSource.Token);

                             current.EstimateId = estimateDetails.EstimateId;
                         }
                         else if (current.EstimateId == null || current.EstimateId == 0)
                         {
                             var newEstimate = new Estimate
                             {
                                 VehicleId = savedVehicle.VehicleId,
                                 ProjectId = ProjectId,
                                 SiteId = SiteId
                             };

                             newEstimate = await ValroNixRepository.Current.SaveEstimateAsync(newEstimate, cancellationTokenSource.Token);

                             // A new estimate whose LaborRate comes back null or zero still counts
                             // as saved, but the user is warned first.
                             if (newEstimate.LaborRate == null || newEstimate.LaborRate == 0)
                             {
                                 await UserDialogs.Instance.AlertAsync("Warning: Missing Rates", "Warning");
                             }

                             current.EstimateId = newEstimate.EstimateId;
                         }
                         else if (current.EstimateId != null)
                         {
                             // Remove cached estimate -- There are some values external like Vehicle, Labor Rate, etc that were likely changed
                             await ValroNixRepository.Current.InvalidateEstimate((int) current.EstimateId);
                         }

                         // Navigation is raised only after every estimate step has finished, so
                         // leaving the page sees the updated EstimateId.
                         NavigateBackCommand.Execute(null);

                         return true;
                     }
                     else
                     {
                         await UserError.Throw(Strings.Exception_FailedToSaveVehicle.FormatWith(Vehicle.Make));
                     }

                     return false;
                 }
                 finally
                 {
                     // Runs on every exit path, including early returns and exceptions, so the
                     // view never stays in the loading state.
                     IsLoading = false;
                 }
             });

            // Any exception thrown inside the save task ends up here and is shown as the same
            // failed-save message that names the vehicle's make.
            SaveVehicleCommand.ThrownExceptions.Subscribe(ex =>
            {
                UserError.Throw(Strings.Exception_FailedToSaveVehicle.FormatWith(Vehicle.Make));
            });

            // The command can run only while it is not already running, so overlapping loads
            // cannot interleave list updates.
            LoadCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyObservable(x => x.LoadCommand.IsExecuting).Select(x => !x), async obj =>
            {
                try
                {
                    IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();

                    var current = ValroNixRepository.Current.CurrentEstimatesMenu;
                    // Type changes stay allowed only when the estimate has no positive total and
                    // no positive supplement. For example, TotalPrice 0 with Supplement 1 disables
                    // them.
                    CanChangeType = (current.TotalPrice == null || current.TotalPrice <= 0) && current.Supplement <= 0;

                    // The three lookups are started together and awaited as a group; if any of
                    // them fails, the await throws and the lists are left untouched.
                    var vehicleColorsTask = ValroNixRepository.Current.LoadVehicleColors(cancellationTokenSource.Token);
                    var vehicleTypesTask = ValroNixRepository.Current.LoadVehicleTypesAsync(cancellationTokenSource.Token);
                    var vehicleMakesTask = ValroNixRepository.Current.GetVehicleMakes(cancellationTokenSource.Token);

                    // Await on all the data in the background
                    await Task.WhenAll(vehicleColorsTask, vehicleTypesTask, vehicleMakesTask);

                    // With notifications suppressed, each list raises a single reset when its
                    // block ends instead of one change per added item. Makes are sorted by name.
                    using (VehicleColorsForDisplay.SuppressChangeNotifications())
                    using (VehicleTypesForDisplay.SuppressChangeNotifications())
                    using (VehicleMakesForDisplay.SuppressChangeNotifications())
                    {
                        VehicleColorsForDisplay.Clear();
                        VehicleColorsForDisplay.AddRange(vehicleColorsTask.Result);

                        VehicleTypesForDisplay.Clear();
                        VehicleTypesForDisplay.AddRange(vehicleTypesTask.Result);

                        VehicleMakesForDisplay.Clear();
                        VehicleMakesForDisplay.AddRange(vehicleMakesTask.Result.OrderBy(x => x.Name));
                    }


                    // Load Vehicle
                    if (VehicleId > 0)
                    {
                        // A null result leaves the current Vehicle unchanged instead of clearing
                        // it.
                        var v = await ValroNixRepository.Current.LoadVehicleAsync(VehicleId, cancellationTokenSource.Token);
                        if (v != null)
                        {
                            Vehicle.Remap(v);
                        }
                    }
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // Returns the formatted VIN, or an empty string when its length is not exactly 17. For
            // example, a value that formats to 16 characters shows "Invalid VIN found" and returns
            // empty.
            VinScannedCommand = ReactiveCommand.CreateAsyncTask(async scannedVin =>
            {
                try
                {
                    IsLoading = true;

                    var vin = scannedVin as string;
                    vin = VinHelper.FormatScannedVin(vin);

                    if (vin.Length < MinimumVinLength || vin.Length > MaximumVinLength)
                    {
                        await UserError.Throw(new UserError("Invalid VIN found"));
                        return string.Empty;
                    }

                    // Check for Duplicate VIN
                    var duplicateExists = await ValroNixRepository.Current.EstimateExistsAsync(vin);

                    // A duplicate only raises DuplicateVinFoundCommand; the lookup below still
                    // runs and still fills in the vehicle.
                    if (duplicateExists)
                    {
                        DuplicateVinFoundCommand.Execute(null);
                    }

                    var cts = new CancellationTokenSource();
                    var vehicleByVin = await ValroNixRepository.Current.LoadVehicleViaVinScanAsync(vin, cts.Token);

                    if (vehicleByVin != null)
                    {
                        // Only these six fields are overwritten, so mileage, colour and other
                        // values already entered survive a scan.
                        Vehicle.Vin = vehicleByVin.Vin;
                        Vehicle.Year = vehicleByVin.Year;
                        Vehicle.Make = vehicleByVin.Make;
                        Vehicle.Model = vehicleByVin.Model;
                        Vehicle.VehicleTypeField = vehicleByVin.VehicleTypeField;
                        Vehicle.VehicleTypeId = vehicleByVin.VehicleTypeId;
                    }

                    return vin;
                }
                finally
                {
                    IsLoading = false;
                }
            });


            // These three commands complete at once with Unit and hold no logic here; any effect
            // comes from whatever subscribes to their execution.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask((a) => Task.FromResult(Unit.Default));
            DuplicateVinFoundCommand = ReactiveCommand.CreateAsyncTask((a) => Task.FromResult(Unit.Default));
            ScanVinCommand = ReactiveCommand.CreateAsyncTask((a) => Task.FromResult(Unit.Default));
            ResetVinCommand = ReactiveCommand.CreateAsyncTask(async a =>
            {
                Vehicle.Vin = string.Empty;
                return await Task.FromResult(Unit.Default);
            });
            // Returns its parameter as a string, or null when the parameter is not a string.
            ViewEstimateWithIdByVinCommand = ReactiveCommand.CreateAsyncTask(async vin => await Task.FromResult(vin as string));
            DecodeVinForVehicle = ReactiveCommand.CreateAsyncTask(a =>
            {
                // The scan command is started but not awaited, so this command finishes before the
                // lookup does.
                VinScannedCommand.Execute(Vehicle.Vin);

                return Task.FromResult(Unit.Default);
            });

            // Empty makes are ignored, and DistinctUntilChanged skips a repeat of the last make,
            // so selecting the same make again does not reload models.
            this.WhenAnyValue(x => x.Vehicle.Make)
                .Where(make => !string.IsNullOrEmpty(make))
                .DistinctUntilChanged()
                .Subscribe(async make =>
                {
                    var modelsTask = ValroNixRepository.Current.GetVehicleModelsByMakeName(make);
                    try
                    {
                        // A failed model lookup is swallowed, and the list and Model are left as
                        // they were.
                        await modelsTask;
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    // A reply for a make the user has since changed away from is ignored.
                    if (make != Vehicle.Make)
                    {
                        return;
                    }

                    // Models are shown ordered by name and then year; an empty or null reply
                    // leaves the list empty, which turns ModelsEnabled off.
                    var models = modelsTask.Result;

                    var originalModel = Vehicle.Model;

                    using (VehicleModelsForDisplay.SuppressChangeNotifications())
                    {
                        VehicleModelsForDisplay.Clear();

                        if (models != null && models.Any())
                        {
                            VehicleModelsForDisplay.AddRange(models.OrderBy(x => x.Name).ThenBy(x => x.Year));
                        }
                    }

                    // The previous model survives only if the new list has a model with that name,
                    // ignoring case. For example, "civic" is kept when the list has "Civic";
                    // otherwise Model is cleared.
                    Vehicle.Model = models != null && models.Any(m => m.Name.Equals(originalModel, StringComparison.OrdinalIgnoreCase)) ? originalModel : string.Empty;
                });

            this.WhenAnyValue(vm => vm.Vehicle.Vin, vin => !string.IsNullOrEmpty(vin) && vin.Length >= MinimumVinLength)
                .ToProperty(this, vm => vm.DecodeEnabled, out _decodeEnabled, false);

            // A null mileage leaves the text field as it is, so clearing the field does not get
            // echoed back.
            this.WhenAnyValue(vm => vm.Vehicle.Mileage).Subscribe(mileage =>
            {
                if (mileage.HasValue)
                {
                    this.MileageField = mileage.Value.ToString();
                }
            });

            // Text that does not parse as a double sets Mileage to null. For example, "12a" gives
            // null and "1200" gives 1200.
            this.WhenAnyValue(vm => vm.MileageField).Subscribe(mileageField =>
            {
                if (string.IsNullOrEmpty(mileageField))
                {
                    Vehicle.Mileage = null;
                }
                else
                {
                    double? mileage;
                    Vehicle.Mileage = mileageField.TryParseNullable<double>(out mileage, double.TryParse) ? mileage : null;
                }
            });

            // One-way: MakeField writes into Vehicle.Make, which in turn starts the model reload
            // above.
            this.WhenAnyValue(vm => vm.MakeField).Subscribe(make =>
            {
                Vehicle.Make = make;
            });

            this.WhenAnyValue(vm => vm.ModelField).Subscribe(model =>
            {
                Vehicle.Model = model;
            });

            // Enables model selection only while the model list has at least one entry.
            VehicleModelsForDisplay.CountChanged
                .Select(count => count > 0)
                .ToProperty(this, vm => vm.ModelsEnabled, out _modelsEnabled, false);

        }

        #endregion
    }
}
