/*
 * Backs the editing screen for one vehicle panel's repair operation on an estimate.
 * InitializeCommand loads or creates the estimate item through ValroNixRepository.Current and sets
 * up its RENTAREL, add-on, RI, REPL and SUBL operations, which fill the selection lists the view
 * binds to. Three CombineLatest pipelines, one each for the Replace, Repaired and Update damage
 * types, recompute EstimateItem.TotalPrice whenever their inputs change. SaveCommand writes the
 * item and each operation back in a fixed order. InitializeCommand has to succeed before saving,
 * because the save methods read the operation ids it stores on EstimateItem, several of them
 * through Nullable.Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using Severity = ValroNix.MobileCore.ViewModels.RateMatrix.Severity;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public partial class RepairOperation : ViewModelBase<RepairOperation>
    {
        /// <summary>
        /// Backing fields for the properties below. Each setter goes through RaiseAndSetIfChanged,
        /// so assigning an equal value raises no change notification and starts no recalculation.
        /// </summary>
        private int _estimateId;
        private Estimate _estimate;
        private EstimateItem _estimateItem;
        private int _vehiclePanelId;
        private int _panelId;
        private string _estimateItemTitle;
        private string _estimateItemFullName;
        private RateMatrix.RateMatrix _rateMatrix;
        private double _laborRate;
        private double _paintLaborRate;
        private int _photoCount;
        private DamageType _defaultTypeOfDamage;
        /// <summary>
        /// Serves as the can-execute flag of SetupPhotosCommand. It is set to allow one photo-count
        /// load and cleared as soon as that load starts.
        /// </summary>
        private bool _needsPhotoCountRefresh;
        private RENTARELItem _rentarelItem;
        /// <summary>
        /// The four size slots are filled by PopulateSizeList, in the order RateMatrix.Sizes lists
        /// the sizes priced for the current severity.
        /// </summary>
        private Size _dimeSize;
        private Size _nklSize;
        private Size _qtrSize;
        private Size _halfSize;
        private bool _sizeSeverityNotInMatrix;
        /// <summary>
        /// A single value that serves both discount kinds. DiscountType decides whether it is
        /// stored as an amount or as a percentage.
        /// </summary>
        private double? _discount;
        private RentarelDiscountType _discountType;
        private double? _repairLaborFromExternalParts;
        private SUBLItem _sublItem;

        public override string Title => "Operation";

        /// <summary>
        /// No validation rules are supplied for this view model.
        /// </summary>
        public override AbstractValidator<RepairOperation> Validator => null;

        public int EstimateId
        {
            get
            {
                return _estimateId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateId, value);
            }
        }

        public Estimate Estimate
        {
            get
            {
                return _estimate;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimate, value);
            }
        }

        public EstimateItem EstimateItem
        {
            get
            {
                return _estimateItem;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateItem, value);
            }
        }

        public int VehiclePanelId
        {
            get
            {
                return _vehiclePanelId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _vehiclePanelId, value);
            }
        }

        public int PanelId
        {
            get
            {
                return _panelId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _panelId, value);
            }
        }

        /// <summary>
        /// Backed by _estimateItemTitle. The constructor fills it from the panel's Title.
        /// </summary>
        public string PanelShortName
        {
            get
            {
                return _estimateItemTitle;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateItemTitle, value);
            }
        }

        /// <summary>
        /// Passed together with Estimate.Vin to GetExternalReplParts to look up external REPL parts
        /// for this panel.
        /// </summary>
        public string PanelFullName
        {
            get
            {
                return _estimateItemFullName;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _estimateItemFullName, value);
            }
        }

        /// <summary>
        /// Its Prices, Severities, Sizes and OversizePrice supply the severity and size lists, the
        /// matrix check and every RENTAREL and add-on price.
        /// </summary>
        public RateMatrix.RateMatrix RateMatrix
        {
            get
            {
                return _rateMatrix;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _rateMatrix, value);
            }
        }

        /// <summary>
        /// Copied from Estimate.LaborRate in SetupRENTAREL, with null becoming 0. It feeds the
        /// repair, RI, REPL and SUBL prices.
        /// </summary>
        public double LaborRate
        {
            get
            {
                return _laborRate;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _laborRate, value);
            }
        }

        /// <summary>
        /// Copied from Estimate.PaintLaborRate in SetupRENTAREL. It is used for the paint share of
        /// repair and REPL prices.
        /// </summary>
        public double PaintLaborRate
        {
            get
            {
                return _paintLaborRate;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _paintLaborRate, value);
            }
        }

        /// <summary>
        /// Holds the number of the estimate's panel photos whose VehiclePanelId equals this panel's
        /// VehiclePanelId.
        /// </summary>
        public int PhotoCount
        {
            get
            {
                return _photoCount;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _photoCount, value);
            }
        }

        /// <summary>
        /// Applied by InitializeCommand when the loaded item's TypeOfDamage is NotSet.
        /// </summary>
        public DamageType DefaultTypeOfDamage
        {
            get
            {
                return _defaultTypeOfDamage;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _defaultTypeOfDamage, value);
            }
        }

        /// <summary>
        /// Set by NavigateToPhotoCommand so that the photo count can be reloaded after the user
        /// visits photos.
        /// </summary>
        public bool NeedsPhotoCountRefresh
        {
            get
            {
                return _needsPhotoCountRefresh;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _needsPhotoCountRefresh, value);
            }
        }

        /// <summary>
        /// SetupRENTAREL remaps loaded values into this instance. The price pipelines observe both
        /// the property itself and its Changed events.
        /// </summary>
        public RENTARELItem RENTARELItem
        {
            get
            {
                return _rentarelItem;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _rentarelItem, value);
            }
        }

        /// <summary>
        /// SizeDimeSelectedCommand copies this size's Id into RENTARELItem.RateMatrixSizeId. Until
        /// PopulateSizeList succeeds, it is a placeholder with RateMatrixId -1.
        /// </summary>
        public Size DimeSize
        {
            get
            {
                return _dimeSize;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _dimeSize, value);
            }
        }

        public Size NklSize
        {
            get
            {
                return _nklSize;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _nklSize, value);
            }
        }

        public Size QtrSize
        {
            get
            {
                return _qtrSize;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _qtrSize, value);
            }
        }

        public Size HalfSize
        {
            get
            {
                return _halfSize;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _halfSize, value);
            }
        }

        /// <summary>
        /// Set by the matrix-check subscription. It is true only when both severity and size are
        /// chosen and no matrix price exists for that pair on this panel.
        /// </summary>
        public bool SizeSeverityNotInMatrix
        {
            get
            {
                return _sizeSeverityNotInMatrix;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _sizeSeverityNotInMatrix, value);
            }
        }

        /// <summary>
        /// Null means no discount has been entered. The Discount subscription and SaveRENTAREL copy
        /// this value into RENTARELItem.
        /// </summary>
        public double? Discount
        {
            get
            {
                return _discount;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _discount, value);
            }
        }

        /// <summary>
        /// SetupRENTAREL chooses Percentage when the loaded item has a DiscountPercentage, and
        /// Money otherwise.
        /// </summary>
        public RentarelDiscountType DiscountType
        {
            get
            {
                return _discountType;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _discountType, value);
            }
        }

        /// <summary>
        /// Holds the RepairLabor of the first external part whose KeyPartNumber is null. It is null
        /// when no such part exists.
        /// </summary>
        public double? RepairLaborFromExternalParts
        {
            get
            {
                return _repairLaborFromExternalParts;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _repairLaborFromExternalParts, value);
            }
        }

        /// <summary>
        /// An Id of -1 marks a placeholder, used when no stored SUBL item was loaded.
        /// </summary>
        public SUBLItem SublItem
        {
            get
            {
                return _sublItem;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _sublItem, value);
            }
        }

        /// <summary>
        /// Refilled by PopulateSeverityList with only the severities that have a price for the
        /// current size.
        /// </summary>
        public ReactiveList<Severity> Severities { get; set; }
        public ReactiveList<Size> Sizes { get; set; }
        /// <summary>
        /// Only add-ons with Selected set are priced by CalculateAddOnPrice and saved by SaveAddOn.
        /// </summary>
        public ReactiveList<RateMatrix.AddOn> AvailableAddOns { get; private set; }
        /// <summary>
        /// Holds the add-ons stored on the operation as last loaded or saved. SaveAddOn compares
        /// the current selection against it to decide what to remove and what to add.
        /// </summary>
        public ReactiveList<ViewModels.RepairOperation.AddOn> OriginalAddOns { get; private set; }
        /// <summary>
        /// Mirrors the AddOnId of each selected add-on. Its CountChanged stream triggers the
        /// Replace and Update recalculations.
        /// </summary>
        public ReactiveList<int> SelectedAddOnIds { get; private set; }
        public ReactiveList<Part> PanelRiParts { get; private set; }
        /// <summary>
        /// Holds the stored RI items, marked Selected, followed by unsaved placeholders for every
        /// other part on the panel.
        /// </summary>
        public ReactiveList<RIItem> AvailableRiItems { get; private set; }
        /// <summary>
        /// Filtered from AvailableRiItems on Selected. CalculateRiPrice sums this list and SaveRI
        /// sends it.
        /// </summary>
        public IReactiveDerivedList<RIItem> SelectedRiItems { get; private set; }
        public ReactiveList<REPLItem> ExternalReplParts { get; private set; }
        public ReactiveList<Part> PanelReplParts { get; private set; }
        /// <summary>
        /// Holds only the REPL items already stored on the operation, each marked Selected when it
        /// loads.
        /// </summary>
        public ReactiveList<REPLItem> AvailableReplItems { get; private set; }
        public IReactiveDerivedList<REPLItem> SelectedReplItems { get; private set; }

        public ReactiveCommand<bool> InitializeCommand { get; private set; }
        public ReactiveCommand<bool> SetupExternalReplPartsCommand { get; private set; }
        public ReactiveCommand<bool> SetupPhotosCommand { get; private set; }
        public ReactiveCommand<string> ClearDataCommand { get; private set; }
        public ReactiveCommand<int> SizeDimeSelectedCommand { get; private set; }
        public ReactiveCommand<int> SizeNklSelectedCommand { get; private set; }
        public ReactiveCommand<int> SizeQtrSelectedCommand { get; private set; }
        public ReactiveCommand<int> SizeHalfSelectedCommand { get; private set; }
        public ReactiveCommand<bool> AddOnSelectedCommand { get; private set; }
        public ReactiveCommand<bool> RiPartSelectedCommand { get; private set; }
        public ReactiveCommand<bool> ReplPartSelectedCommand { get; private set; }
        public ReactiveCommand<REPLItem> EditReplItemCommand { get; private set; }
        public ReactiveCommand<Unit> AddRIItemCommand { get; private set; }
        public ReactiveCommand<Unit> AddREPLItemCommand { get; private set; }
        public ReactiveCommand<bool> SaveCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToNotesCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToPhotoCommand { get; private set; }
        public ReactiveCommand<string> NavigateToReplPartsCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToSUBLCommand { get; private set; }
        public ReactiveCommand<object> KeyboardDoneCommand { get; private set; }

        /// <summary>
        /// Holds the bindings from each listed REPL item's EditCommand to EditReplItemCommand. They
        /// are rebuilt from scratch whenever AvailableReplItems changes.
        /// </summary>
        private readonly CompositeDisposable _replCommandDisposable = new CompositeDisposable();

        /// <summary>
        /// Reads the panel's ids and names directly, so panel must not be null. The estimate and
        /// rate matrix are kept as given.
        /// </summary>
        public RepairOperation(int estimateId, Vehicles.VehiclePanel panel, DamageType defaultTypeOfDamage, Estimate estimate, RateMatrix.RateMatrix rateMatrix)
        {
            EstimateId = estimateId;
            Estimate = estimate;
            VehiclePanelId = panel.VehiclePanelId;
            PanelId = panel.PanelId;
            PanelShortName = panel.Title;
            PanelFullName = panel.FullName;
            DefaultTypeOfDamage = defaultTypeOfDamage;
            RateMatrix = rateMatrix;
        }

        /// <summary>
        /// Gives every reference property and list a default value, so that bindings and pipelines
        /// can dereference them before InitializeCommand has loaded any data.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Enables SetupPhotosCommand so that the first photo count can load.
            NeedsPhotoCountRefresh = true;

            RENTARELItem = new RENTARELItem();
            SublItem = new SUBLItem { Id = -1 };
            Estimate = new Estimate();
            EstimateItem = new Vehicles.EstimateItem();
            RateMatrix = new RateMatrix.RateMatrix();
            Severities = new ReactiveList<Severity>();
            Sizes = new ReactiveList<Size>();
            DimeSize = new Size { RateMatrixId = -1 };
            NklSize = new Size { RateMatrixId = -1 };
            QtrSize = new Size { RateMatrixId = -1 };
            HalfSize = new Size { RateMatrixId = -1 };
            // Change tracking makes the list raise ItemChanged when an item's property changes,
            // such as Selected.
            AvailableAddOns = new ReactiveList<RateMatrix.AddOn> { ChangeTrackingEnabled = true };
            OriginalAddOns = new ReactiveList<ViewModels.RepairOperation.AddOn>();
            SelectedAddOnIds = new ReactiveList<int>();
            PanelRiParts = new ReactiveList<Part>();
            // With change tracking, toggling an item's Selected raises ItemChanged. That event
            // both resets SelectedRiItems and triggers the price pipelines.
            AvailableRiItems = new ReactiveList<RIItem> { ChangeTrackingEnabled = true };
            PanelReplParts = new ReactiveList<Part>();
            ExternalReplParts = new ReactiveList<REPLItem>();
            AvailableReplItems = new ReactiveList<REPLItem> { ChangeTrackingEnabled = true };
        }

        /// <summary>
        /// Wires the commands, the derived selection lists and the price pipelines. Most of them
        /// are tied to ViewModelBindings so that they are disposed together.
        /// </summary>
        protected override void RegisterObservables()
        {
            // Has no handler here; it only emits for the view to react to.
            KeyboardDoneCommand = ReactiveCommand.Create().DisposeWith(ViewModelBindings);

            #region View Model Bindings

            #region Init

            // A derived collection only follows adds and removes on its source, so each
            // ItemChanged is fed in as signalReset. Without it, toggling Selected would not re-run
            // the filter.
            SelectedRiItems = AvailableRiItems.CreateDerivedCollection(x => x, x => x.Selected, signalReset: this.WhenAnyObservable(vm => vm.AvailableRiItems.ItemChanged)).DisposeWith(ViewModelBindings);
            SelectedReplItems = AvailableReplItems.CreateDerivedCollection(x => x, x => x.Selected, signalReset: this.WhenAnyObservable(vm => vm.AvailableReplItems.ItemChanged)).DisposeWith(ViewModelBindings);

            // Stops with false at the first missing prerequisite. The five setup steps run
            // concurrently, and their results are checked in a fixed order only after all of them
            // have finished.
            InitializeCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                // The add call runs only when no latest item exists for this estimate and vehicle
                // panel.
                EstimateItem = await ValroNixRepository.Current.LoadLatestEstimateItemAsync(EstimateId, VehiclePanelId, CancellationToken) 
                    ?? await ValroNixRepository.Current.AddEstimateItemAsync(EstimateId, VehiclePanelId, CancellationToken);

                if(EstimateItem == null)
                    return false;

                // When the item reports HasValueForSomething as false, InvalidateEstimate is
                // called for the estimate before setup continues.
                if(!EstimateItem.HasValueForSomething)
                    await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

                // A null TotalPrice becomes 0, so the totals start from a number.
                EstimateItem.TotalPrice = EstimateItem.TotalPrice ?? 0;

                // SetupAddOns reads RateMatrixId.Value, so returning here keeps a null id from
                // reaching that call.
                if (Estimate.RateMatrixId == null)
                    return false;

                // Runs without being awaited, and its result is not checked. If it fails,
                // ExternalReplParts keeps its previous contents.
                SetupExternalReplPartsCommand.ExecuteIfCan();

                // All five tasks start before any is awaited, so they interleave on the shared
                // EstimateItem. Each one writes its own operation id.
                var setupRentarelTask = SetupRENTAREL();
                var setupAddonsTask = SetupAddOns();
                var setupRiTask = SetupRI();
                var setupReplTask = SetupREPL();
                var setupSublTask = SetupSUBL();

                await Task.WhenAll(
                    setupRentarelTask,
                    setupAddonsTask,
                    setupRiTask, 
                    setupReplTask,
                    setupSublTask);

                // All results are checked only after every task has finished. A failure in one
                // step does not stop the repository writes the others have already made.
                if (!setupRentarelTask.Result)
                    return false;

                if (!setupAddonsTask.Result)
                    return false;

                if (!setupRiTask.Result)
                    return false;

                if (!setupReplTask.Result)
                    return false;

                if (!setupSublTask.Result)
                    return false;

                // The NoDamage flag overrides the stored type. A NotSet type then falls back to
                // the default. For example, NoDamage false with NotSet and a default of Repaired
                // gives Repaired.
                if (EstimateItem.NoDamage)
                    EstimateItem.TypeOfDamage = DamageType.NoDamage;

                if (EstimateItem.TypeOfDamage == DamageType.NotSet)
                    EstimateItem.TypeOfDamage = DefaultTypeOfDamage;

                return true;

            }).DisposeWith(ViewModelBindings);

            // Any exception, or a null result from the API, yields false and leaves the current
            // ExternalReplParts untouched.
            SetupExternalReplPartsCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                try
                {
                    var externalReplPartsFromApi = await ValroNixRepository.Current.GetExternalReplParts(Estimate.Vin, PanelFullName, Estimate.EstimateId, EstimateItem.Id, CancellationToken);

                    if (externalReplPartsFromApi == null)
                        return false;

                    ExternalReplParts.Clear();
                    ExternalReplParts.AddRange(externalReplPartsFromApi);
                    // Given parts with KeyPartNumber "A" and RepairLabor 2, then KeyPartNumber
                    // null and RepairLabor 1.5, the result is 1.5. With no null key, the result is
                    // null.
                    RepairLaborFromExternalParts = ExternalReplParts.FirstOrDefault(x => x.KeyPartNumber == null)?.RepairLabor;
                }
                catch
                {
                    return false;
                }

                return true;

            }).DisposeWith(ViewModelBindings);

            // Its can-execute flag is NeedsPhotoCountRefresh. The command clears that flag before
            // loading, which disables itself until NavigateToPhotoCommand sets the flag again.
            SetupPhotosCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(x => x.NeedsPhotoCountRefresh), async _ => 
            {
                NeedsPhotoCountRefresh = false;
                try
                {
                    IEnumerable<PhotoInformation> photos = await ValroNixRepository.Current.LoadEstimatePhotosAsync(EstimateId, PhotoType.Panel, CancellationToken);
                    // Photos without a VehiclePanelId are mapped to -1, so they count only if this
                    // panel's VehiclePanelId is itself -1.
                    PhotoCount = photos.Count(x => VehiclePanelId == (x.VehiclePanelId.HasValue ? x.VehiclePanelId.Value : -1));
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }).DisposeWith(ViewModelBindings);

            // Returns an empty string on success, or an error message otherwise. After clearing,
            // it starts InitializeCommand without awaiting it, so the lists reload.
            ClearDataCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                try
                {
                    await ValroNixRepository.Current.ClearEstimateItemOperations(EstimateId, EstimateItem.Id, CancellationToken);
                    InitializeCommand.ExecuteIfCan();
                    return string.Empty;
                }
                catch(InvalidOperationException ex)
                {
                    // Strips a JSON message wrapper from the text. For example, {"Message":"Item
                    // locked"} becomes Item locked.
                    return ex.Message.Replace("{\"Message\":\"", string.Empty).Replace("\"}", string.Empty);
                }
                catch(Exception ex)
                {
                    // Any other exception's message gets the same wrapper stripped.
                    return ex.Message.Replace("{\"Message\":\"", string.Empty).Replace("\"}", string.Empty);
                }
            }).DisposeWith(ViewModelBindings);

            #endregion

            #region RENTAREL

            // Each size command stores its slot's Id as the RENTAREL size and returns it. The
            // matrix check and the Replace and Update pipelines observe that property, so they
            // recompute.
            SizeDimeSelectedCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                return RENTARELItem.RateMatrixSizeId = DimeSize.Id;
            }).DisposeWith(ViewModelBindings);

            SizeNklSelectedCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                return RENTARELItem.RateMatrixSizeId = NklSize.Id;
            }).DisposeWith(ViewModelBindings);

            SizeQtrSelectedCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                return RENTARELItem.RateMatrixSizeId = QtrSize.Id;
            }).DisposeWith(ViewModelBindings);

            SizeHalfSelectedCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                return RENTARELItem.RateMatrixSizeId = HalfSize.Id;
            }).DisposeWith(ViewModelBindings);

            #endregion

            #region Add Ons

            // The parameter is the add-on whose Selected has already changed. The command adds or
            // removes its id without creating duplicates, and the count change then drives
            // recalculation. A parameter that is not an AddOn returns false.
            AddOnSelectedCommand = ReactiveCommand.CreateAsyncTask(partToSelect => 
            {
                var addon = partToSelect as RateMatrix.AddOn;
                if (addon == null)
                    return Task.FromResult(false);

                if (addon.Selected)
                {
                    if (!SelectedAddOnIds.Contains(addon.AddOnId))
                        SelectedAddOnIds.Add(addon.AddOnId);
                }
                else if (SelectedAddOnIds.Contains(addon.AddOnId))
                    SelectedAddOnIds.Remove(addon.AddOnId);

                return Task.FromResult(true);                
            }).DisposeWith(ViewModelBindings);

            #endregion

            #region RI Parts

            // Flips Selected on the RI item. The resulting ItemChanged re-filters SelectedRiItems
            // and recalculates prices. Parameters of other types are ignored, and the command
            // still returns true.
            RiPartSelectedCommand = ReactiveCommand.CreateAsyncTask(partToSelect =>
            {
                var item = partToSelect as RIItem;
                if (item != null)
                    item.Selected = !item.Selected;

                return Task.FromResult(true);
            }).DisposeWith(ViewModelBindings);

            #endregion

            #region REPL Parts

            // Flips Selected on the REPL item in the same way as the RI toggle. A parameter that
            // is not a REPLItem is ignored.
            ReplPartSelectedCommand = ReactiveCommand.CreateAsyncTask(partToSelect =>
            {
                var replitem = partToSelect as REPLItem;
                if (replitem != null)
                    replitem.Selected = !replitem.Selected;

                return Task.FromResult(true);
            }).DisposeWith(ViewModelBindings);

            // Emits the parameter as a REPLItem, or null for any other type, for subscribers to
            // act on.
            EditReplItemCommand = ReactiveCommand.CreateAsyncTask(async x => await Task.FromResult(x as REPLItem));

            // Each listed part's edit button opens that part for editing.
            this.WhenAnyObservable(x => x.AvailableReplItems.Changed)
                .Subscribe(_ =>
                {
                    // Clear disposes the previous bindings, so removed items stop invoking
                    // EditReplItemCommand and no remaining item ends up bound twice.
                    _replCommandDisposable.Clear();
                    foreach (var replItem in AvailableReplItems)
                        replItem.EditCommand.InvokeCommand(EditReplItemCommand).DisposeWith(_replCommandDisposable);
                }).DisposeWith(ViewModelBindings);

            #endregion

            // Its can-execute flag is the inverse of its own IsExecuting, so a second save cannot
            // start while one is running. WhenAnyObservable resolves SaveCommand only after the
            // property has been assigned.
            SaveCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyObservable(x => x.SaveCommand.IsExecuting).ValueIsFalse(), async _ => 
            {
                return await Save();

            }).DisposeWith(ViewModelBindings);

            // These two commands only emit Unit; any handling happens in subscribers.
            AddRIItemCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
            AddREPLItemCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            NavigateToNotesCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                return await Task.FromResult(Unit.Default);
            });

            // Marks the photo count as stale, so SetupPhotosCommand can run again after the user
            // returns.
            NavigateToPhotoCommand = ReactiveCommand.CreateAsyncTask(_ => 
            {
                NeedsPhotoCountRefresh = true;
                return Task.FromResult(Unit.Default);
            });

            // Enabled when the VIN is missing or external parts exist. With a VIN and an empty
            // ExternalReplParts, it stays disabled until IsEmptyChanged reports that the list is
            // no longer empty.
            NavigateToReplPartsCommand = ReactiveCommand.CreateAsyncTask(Observable.CombineLatest(
                this.WhenAnyObservable(x => x.ExternalReplParts.IsEmptyChanged).StartWith(true),
                this.WhenAnyValue(x => x.Estimate).Select(x => string.IsNullOrEmpty(x.Vin)).StartWith(false),
                (noParts, noVin) => { return noVin || !noParts; }),
                async x => {
                    // Emits the estimate's VIN for the navigation target.
                    return await Task.FromResult(Estimate.Vin);
                });

            NavigateToSUBLCommand = ReactiveCommand.CreateAsyncTask(async x =>
            {
                return await Task.FromResult(Unit.Default);
            });

            #region RENTAREL / RIParts / REPLParts Calculations

            // Checks whether the chosen severity and size have a price on this panel. TypeOfDamage
            // and LaborRate are combined in only so that the check re-runs when they change; the
            // body does not use them.
            this.WhenAnyValue(x => x.EstimateItem.TypeOfDamage, x => x.LaborRate, x => x.RENTARELItem.RateMatrixSeverityId, x => x.RENTARELItem.RateMatrixSizeId, (tod, lr, rmsv, rmsz) => new { TypeOfDamage = tod, LaborRate = lr, RateMatrixSeverityId = rmsv, RateMatrixSizeId = rmsz })
                .Subscribe(x =>
                {
                    // Until both ids are chosen (greater than 0), no mismatch is reported.
                    if (x.RateMatrixSeverityId <= 0 || x.RateMatrixSizeId <= 0)
                    {
                        SizeSeverityNotInMatrix = false;
                        return;
                    }

                    // For severity 3, size 5 and PanelId 12, a price row must carry all three
                    // values. Otherwise SizeSeverityNotInMatrix becomes true.
                    var priceForSizeSeverity = RateMatrix.Prices.Any(price =>
                    {
                        if (price.SeverityRateMatrixId.Equals(x.RateMatrixSeverityId))
                            if (price.SizeRateMatrixId.Equals(x.RateMatrixSizeId))
                                return price.PanelId.Equals(PanelId);

                        return false;
                    });

                    SizeSeverityNotInMatrix = !priceForSizeSeverity;

                }).DisposeWith(ViewModelBindings);

            this.WhenAnyObservable(x => x.AvailableReplItems.Changed)
                .Subscribe(x => 
                {
                    // Any add, remove or reset in AvailableReplItems saves the operation, but only
                    // when the item is not flagged NoDamage and its type is neither NotSet nor
                    // NoDamage.
                    if (!this.EstimateItem.NoDamage && this.EstimateItem.TypeOfDamage != DamageType.NotSet && this.EstimateItem.TypeOfDamage != DamageType.NoDamage)
                        this.SaveCommand.Execute(null);
                }).DisposeWith(ViewModelBindings);

            // Skip(1) drops the value WhenAnyValue emits on subscribe. The single Discount value
            // goes into either the amount field or the percentage field, and the other is set to
            // null. A null Discount leaves RENTARELItem unchanged.
            var overSizeAndDiscount = this.WhenAnyValue(x => x.Discount, x => x.DiscountType, (dis, type) => new { Discount = dis, DiscountType = type })
                .Skip(1) // Skip initial page load
                .Subscribe(x => 
                {
                    // With Percentage and a Discount of 10, DiscountPercentage becomes 10 and
                    // DiscountAmount becomes null. With Money and 25, DiscountAmount becomes 25
                    // and DiscountPercentage becomes null.
                    double? discountAmount = null;
                    double? discountPercentage = null;

                    if (x.DiscountType == RentarelDiscountType.Percentage)
                        discountPercentage = x.Discount;
                    else
                        discountAmount = x.Discount;

                    if (x.Discount != null)
                    {
                        RENTARELItem.DiscountAmount = discountAmount;
                        RENTARELItem.DiscountPercentage = discountPercentage;
                    }
                    
                }).DisposeWith(ViewModelBindings);

            // No Damage calculations

            this.WhenAnyValue(x => x.EstimateItem.TypeOfDamage)
                .Where(x => x == DamageType.NoDamage)
                .Subscribe(x =>
                {
                    // Each time the type becomes NoDamage, the total is reset to 0. None of the
                    // three calculation pipelines matches that type, so nothing overwrites the 0.
                    EstimateItem.TotalPrice = 0;
                })
                .DisposeWith(ViewModelBindings);

            // RENTAREL Calculations

            var typeOfDamage = this.WhenAnyValue(x => x.EstimateItem.TypeOfDamage);
            var laborRate = this.WhenAnyValue(x => x.LaborRate);
            var paintLaborRate = this.WhenAnyValue(x => x.PaintLaborRate);
            // Changes to TotalPrice and OversizeTotalPrice are ignored because the Replace
            // subscriber below writes those two properties; without this filter each write would
            // re-trigger the calculation. Merging with WhenAnyValue also picks up a replaced
            // RENTARELItem instance.
            var rentarelItem = Observable.Merge(
                    this.WhenAnyObservable(x => x.RENTARELItem.Changed)
                        .Where(x => x.PropertyName != "TotalPrice" && x.PropertyName != "OversizeTotalPrice")
                        .Select(x => x.Sender as RENTARELItem),
                    this.WhenAnyValue(x => x.RENTARELItem));
            // A null OversizePrice counts as 0 when the oversize total is computed.
            var oversizePrice = this.WhenAnyValue(x => x.RateMatrix.OversizePrice);
            // CombineLatest emits nothing until every source has a value. The StartWith seeds let
            // the first total appear before any selection changes.
            var addOns = this.WhenAnyObservable(x => x.SelectedAddOnIds.CountChanged)
                .StartWith(0);
            // The seeded and emitted event arguments are never read. They only act as triggers for
            // the ItemChanged stream.
            var selectedRIs = this.WhenAnyObservable(x => x.AvailableRiItems.ItemChanged)
                .StartWith(new IReactivePropertyChangedEventArgs<RIItem>[] { null });
            var selectedRIsCount = this.WhenAnyObservable(x => x.SelectedRiItems.CountChanged)
                .StartWith(0);
            var selectedRepls = this.WhenAnyObservable(x => x.AvailableReplItems.ItemChanged)
                .StartWith(new IReactivePropertyChangedEventArgs<REPLItem>[] { null });
            var selectedReplsCount = this.WhenAnyObservable(x => x.SelectedReplItems.CountChanged)
                .StartWith(0);
            // TotalPrice changes are filtered out because the Replace subscriber writes
            // SublItem.TotalPrice.
            var sublItem = Observable.Merge(
                    this.WhenAnyObservable(x => x.SublItem.Changed)
                        .Where(x => x.PropertyName != "TotalPrice")
                        .Select(x => x.Sender as SUBLItem),
                    this.WhenAnyValue(x => x.SublItem));

            // Only the damage type, the rates, the RENTAREL and SUBL items and the oversize price
            // are read. The count and change streams only force a recalculation. Both checks in
            // the Where guard against a combination that went stale after the type changed.
            Observable.CombineLatest(
                    typeOfDamage,
                    laborRate,
                    paintLaborRate,
                    rentarelItem,
                    oversizePrice,
                    addOns,
                    selectedRIs,
                    selectedRIsCount,
                    selectedRepls,
                    selectedReplsCount,
                    sublItem,
                    (tod, lr, plr, rentarel, ovp, aos, ris, sris, repls, srepls, subl) => new { DamageType = tod, LaborRate = lr, PaintRate = plr, RentarelItem = rentarel, OversizePrice = ovp, SublItem = subl })
                .Where(x => x.DamageType == DamageType.Replace && EstimateItem.TypeOfDamage == DamageType.Replace)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Either item can be null when a Changed sender fails the as-cast.
                    if (x.RentarelItem == null || x.SublItem == null)
                        return;

                    // Replace passes no discounts, so RENTAREL discounts never reduce a Replace total.
                    // Add-ons below also get 0 for both discounts.
                    var rentarelTotalPrice = CalculateRENTARELPrice(
                        x.DamageType,
                        x.RentarelItem.Price,
                        x.RentarelItem.Oversize,
                        x.OversizePrice,
                        x.RentarelItem.RateMatrixSeverityId,
                        x.RentarelItem.RateMatrixSizeId,
                        null,
                        null);

                    RENTARELItem.TotalPrice = rentarelTotalPrice;
                    // The oversize total is Oversize times OversizePrice. For example, 2 at 15
                    // gives 30.
                    RENTARELItem.OversizeTotalPrice = x.RentarelItem.Oversize * x.OversizePrice.GetValueOrDefault();

                    // The add-on base price is RENTARELItem.Price when it is set, and the matrix
                    // price otherwise.
                    var addOnTotalPrice = CalculateAddOnPrice(RENTARELItem.RateMatrixSeverityId, RENTARELItem.RateMatrixSizeId, RENTARELItem.Price, 0, 0);
                    var riTotalPrice = CalculateRiPrice(x.LaborRate);
                    var replTotalPrice = CalculateReplPrice(x.LaborRate, x.PaintRate);
                    var sublTotalPrice = CalculateSublPrice(x.SublItem);
                    // This write is excluded from the sublItem stream above, so it does not
                    // re-trigger the pipeline.
                    SublItem.TotalPrice = sublTotalPrice;

                    // A Replace total is RENTAREL + add-ons + R&I + REPL + SUBL, with no repair labor
                    // and no paint supplies.
                    EstimateItem.TotalPrice = rentarelTotalPrice + addOnTotalPrice + riTotalPrice + replTotalPrice + sublTotalPrice;
                }).DisposeWith(ViewModelBindings);

            #endregion

            #region Repair Calculations

            // Repair Calculations

            var repairedTypeOfDamage = this.WhenAnyValue(x => x.EstimateItem.TypeOfDamage);
            var repairedLaborRate = this.WhenAnyValue(x => x.LaborRate);
            var repairedPaintLaborRate = this.WhenAnyValue(x => x.PaintLaborRate);
            var repairedLaborHours = this.WhenAnyValue(x => x.EstimateItem.RepairBodyLaborHours);
            var repairedPaintHours = this.WhenAnyValue(x => x.EstimateItem.RepairPaintLaborHours);
            var repairedBlend = this.WhenAnyValue(x => x.EstimateItem.Blend);
            var repairedSelectedReplItemsCount = this.WhenAnyObservable(x => x.SelectedReplItems.CountChanged)
                .StartWith(0);
            // Unlike the other SUBL streams, this one has no TotalPrice filter. The Repaired
            // subscriber does not write SublItem.TotalPrice.
            var repairedSublItem = Observable.Merge(
                    this.WhenAnyObservable(x => x.SublItem.Changed)
                        .Select(x => x.Sender as SUBLItem),
                    this.WhenAnyValue(x => x.SublItem));

            // A Repaired total is repair labor plus REPL, SUBL and paint supplies. RENTAREL,
            // add-ons and RI are not included.
            Observable.CombineLatest(
                    repairedTypeOfDamage,
                    repairedLaborRate,
                    repairedPaintLaborRate,
                    repairedLaborHours,
                    repairedPaintHours,
                    repairedBlend,
                    repairedSelectedReplItemsCount,
                    repairedSublItem,
                    (tod, lr, plr, lh, ph, blnd, repls, subl) => new { DamageType = tod, LaborRate = lr, PaintRate = plr, LaborHours = lh, PaintHours = ph, Blend = blnd, ReplItemsCount = repls, SublItem = subl })
                .Where(x => x.DamageType == DamageType.Repaired && EstimateItem.TypeOfDamage == DamageType.Repaired)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (x.SublItem == null)
                        return;

                    var repairPrice = CalculateRepairPrice(x.DamageType, x.LaborHours, x.LaborRate, x.PaintHours, x.PaintRate, x.Blend);                    
                    var replItems = CalculateReplPrice(x.LaborRate, x.PaintRate);
                    var sublPrice = CalculateSublPrice(x.SublItem);
                    // Paint supplies are computed from the estimate's PMRate and the repair paint
                    // hours.
                    var paintSuppliesCost = EstimateItemModel.TotalPaintSuppliesCalc(Estimate.PMRate, x.PaintHours);
                    EstimateItem.TotalPrice = repairPrice + replItems + sublPrice + paintSuppliesCost;

                }).DisposeWith(ViewModelBindings);

            var updatedTypeOfDamage = this.WhenAnyValue(x => x.EstimateItem.TypeOfDamage);
            var updatedLaborRate = this.WhenAnyValue(x => x.LaborRate);
            var updatedPaintLaborRate = this.WhenAnyValue(x => x.PaintLaborRate);
            var updatedRentarelItem = Observable.Merge(
                    this.WhenAnyObservable(x => x.RENTARELItem.Changed)
                        .Where(x => x.PropertyName != "TotalPrice" && x.PropertyName != "OversizeTotalPrice")
                        .Select(x => x.Sender as RENTARELItem),
                    this.WhenAnyValue(x => x.RENTARELItem));
            // Any EstimateItem change re-triggers this stream. The Update subscriber reads the
            // hours and blend from this item rather than from separate streams.
            var updatedEstimateItem = Observable.Merge(
                    this.WhenAnyObservable(x => x.EstimateItem.Changed)
                        .Select(x => x.Sender as EstimateItem),
                    this.WhenAnyValue(x => x.EstimateItem));
            var updatedOversizePrice = this.WhenAnyValue(x => x.RateMatrix.OversizePrice);
            var updatedAddOns = this.WhenAnyObservable(x => x.SelectedAddOnIds.CountChanged)
                .StartWith(0);
            var updatedSelectedRIs = this.WhenAnyObservable(x => x.AvailableRiItems.ItemChanged)
                .StartWith(new IReactivePropertyChangedEventArgs<RIItem>[] { null });
            var updatedSelectedRIsCount = this.WhenAnyObservable(x => x.SelectedRiItems.CountChanged)
                .StartWith(0);
            var updatedSelectedRepls = this.WhenAnyObservable(x => x.AvailableReplItems.ItemChanged)
                .StartWith(new IReactivePropertyChangedEventArgs<REPLItem>[] { null });
            var updatedSelectedReplsCount = this.WhenAnyObservable(x => x.SelectedReplItems.CountChanged)
                .StartWith(0);
            var updatedSublItem = Observable.Merge(
                    this.WhenAnyObservable(x => x.SublItem.Changed)
                        .Where(x => x.PropertyName != "TotalPrice")
                        .Select(x => x.Sender as SUBLItem),
                    this.WhenAnyValue(x => x.SublItem));

            // Uses the same trigger streams as the Replace pipeline, plus EstimateItem changes,
            // and runs only while the type is Update.
            Observable.CombineLatest(
                    updatedTypeOfDamage,
                    updatedLaborRate,
                    updatedPaintLaborRate,
                    updatedEstimateItem,
                    updatedRentarelItem,
                    updatedOversizePrice,
                    updatedAddOns,
                    updatedSelectedRIs,
                    updatedSelectedRIsCount,
                    updatedSelectedRepls,
                    updatedSelectedReplsCount,
                    updatedSublItem,
                    (tod, lr, plr, estItem, rentarel, ovp, aos, ris, sris, repls, srepls, subl) => new { DamageType = tod, LaborRate = lr, PaintRate = plr, EstimateItem = estItem, RentarelItem = rentarel, OversizePrice = ovp, SublItem = subl })
                .Where(x => x.DamageType == DamageType.Update && EstimateItem.TypeOfDamage == DamageType.Update)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    if (x.RentarelItem == null || x.SublItem == null)
                        return;

                    // Repair labor uses the hours and blend of the emitted item.
                    var repairTotalPrice = CalculateRepairPrice(
                            x.DamageType, 
                            x.EstimateItem.RepairBodyLaborHours, 
                            x.LaborRate, 
                            x.EstimateItem.RepairPaintLaborHours, 
                            x.PaintRate, 
                            x.EstimateItem.Blend);

                    // Passes the item's stored discounts, unlike the Replace path.
                    var rentarelTotalPrice = CalculateRENTARELPrice(
                        x.DamageType,
                        x.RentarelItem.Price,
                        x.RentarelItem.Oversize,
                        x.OversizePrice,
                        x.RentarelItem.RateMatrixSeverityId,
                        x.RentarelItem.RateMatrixSizeId,
                        x.RentarelItem.DiscountAmount,
                        x.RentarelItem.DiscountPercentage);

                    RENTARELItem.TotalPrice = rentarelTotalPrice;
                    RENTARELItem.OversizeTotalPrice = x.RentarelItem.Oversize * x.OversizePrice.GetValueOrDefault();

                    // The add-ons receive the same discounts, with null becoming 0 inside
                    // CalculateAddOnPrice.
                    var addOnTotalPrice =  CalculateAddOnPrice(
                        RENTARELItem.RateMatrixSeverityId,
                        RENTARELItem.RateMatrixSizeId,
                        RENTARELItem.Price,
                        RENTARELItem.DiscountAmount,
                        RENTARELItem.DiscountPercentage);

                    var riTotalPrice = CalculateRiPrice(x.LaborRate);
                    var replTotalPrice = CalculateReplPrice(x.LaborRate, x.PaintRate);
                    var sublTotalPrice = CalculateSublPrice(x.SublItem);
                    SublItem.TotalPrice = sublTotalPrice;

                    var paintSuppliesCost = EstimateItemModel.TotalPaintSuppliesCalc(Estimate.PMRate, x.EstimateItem.TotalPaintLaborHours);
                    // An Update total includes every component. Discounts apply to RENTAREL and
                    // add-ons, and paint supplies use the item's total paint labor hours.
                    EstimateItem.TotalPrice = repairTotalPrice + rentarelTotalPrice + addOnTotalPrice + riTotalPrice + replTotalPrice + sublTotalPrice + paintSuppliesCost;

                }).DisposeWith(ViewModelBindings);

            #endregion
            #endregion
        }

        #region View Model Logic

        /// <summary>
        /// Copies the estimate's rates, then loads or creates the RENTAREL item. After that it
        /// fills the severity list and size slots and derives Discount and DiscountType from the
        /// item. It returns false only when the item cannot be created or is null.
        /// </summary>
        private async Task<bool> SetupRENTAREL()
        {
            LaborRate = Estimate.LaborRate.GetValueOrDefault();
            PaintLaborRate = Estimate.PaintLaborRate.GetValueOrDefault();

            // Make sure they have a repair operation rentarel item, also incase somehow the estimateItem doesn't have one yet
            if (EstimateItem.RepairOperationRENTARELId.HasValue)
            {
                // Loaded values are remapped into the existing RENTARELItem rather than replacing it,
                // so subscriptions on RENTARELItem.Changed stay attached.
                var remoteRENTARELItem = await ValroNixRepository.Current.LoadRepairOperationRENTARELItemCurrentAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationRENTARELId.Value, CancellationToken);
                // A null load leaves the item as it was, so the Id == 0 check below creates one.
                if (remoteRENTARELItem != null)
                    RENTARELItem.Remap(remoteRENTARELItem);             
            }

            // An Id of 0 means no item was loaded. A back-end RENTAREL operation is created and its id
            // is stored on EstimateItem, while the local item is reset. Its Id stays 0, so the
            // first SaveRENTAREL goes through the create path.
            if (RENTARELItem.Id == 0)
            {
                // A null result fails the setup.
                var newRENTARELItem = await ValroNixRepository.Current.AddRepairOperationRENTAREL(EstimateId, EstimateItem.Id, CancellationToken);
                if (newRENTARELItem == null)
                    return false;

                // The new operation id is stored on EstimateItem, which later saves use.
                EstimateItem.RepairOperationRENTARELId = newRENTARELItem.Id;
                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

                RENTARELItem.Remap(new RENTARELItem());
            }

            if (RENTARELItem == null)
                return false;

            // Each list is filtered by the other selection, and 0 means no filter. Their results
            // are not checked, so setup continues even if the size slots stay at their previous
            // values.
            await PopulateSeverityList(RENTARELItem.RateMatrixSizeId);
            await PopulateSizeList(RENTARELItem.RateMatrixSeverityId);

            // A stored percentage selects Percentage. Anything else, including no discount at all,
            // selects Money.
            if(RENTARELItem.DiscountPercentage != null)
                DiscountType = RentarelDiscountType.Percentage;
            else
                DiscountType = RentarelDiscountType.Money;

            // If both discount fields hold values, the amount is shown.
            if (RENTARELItem.DiscountAmount !=null)
            {
                Discount = RENTARELItem.DiscountAmount.Value;
            }
            else if(RENTARELItem.DiscountPercentage != null)
            {
                Discount = RENTARELItem.DiscountPercentage.Value;
            }

            return true;
        }

        /// <summary>
        /// Ensures an Add operation exists, then loads the matrix add-ons and the stored ones. It
        /// marks each matrix add-on as selected or not, and rebuilds OriginalAddOns,
        /// AvailableAddOns and SelectedAddOnIds from that result.
        /// </summary>
        private async Task<bool> SetupAddOns()
        {
            // As for RI and REPL, an item without an Add operation gets one, so SaveAddOn has an
            // id to save to.
            if (!EstimateItem.RepairOperationAddId.HasValue)
            {
                var add = await ValroNixRepository.Current.AddRepairOperationAddAsync(EstimateId, EstimateItem.Id, CancellationToken);
                // A null result fails the setup before any list changes.
                if (add == null)
                    return false;

                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

                EstimateItem.RepairOperationAddId = add.AddId;
            }

            // The matrix's add-ons, and the ones already on the item
            var addOns = (await ValroNixRepository.Current.LoadAddOnRateMatricies(Estimate.RateMatrixId.Value, CancellationToken)).ToList();
            // A null operation fails the setup.
            var operation = await ValroNixRepository.Current.LoadAddRepairOperationAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationAddId, CancellationToken);
            if (operation == null)
                return false;

            // Stored add-ons are matched on RateMatrixAddOnId against the matrix AddOnId, as on
            // the add-ons screen.
            foreach (var addOn in addOns)
                addOn.Selected = operation.RateMatrixAddOns.Any(x => x.RateMatrixAddOnId == addOn.AddOnId);

            // Change notifications are suppressed so the list is replaced in one step.
            using (OriginalAddOns.SuppressChangeNotifications())
            {
                OriginalAddOns.Clear();
                OriginalAddOns.AddRange(operation.RateMatrixAddOns);
            }

            // Soft-deleted add-ons stay listed only while still selected.
            using (AvailableAddOns.SuppressChangeNotifications())
            {
                AvailableAddOns.Clear();
                AvailableAddOns.AddRange(addOns.Where(x => !x.IsSoftDeleted || x.Selected));
            }

            // This list is rebuilt with notifications on. Its CountChanged then drives the Replace
            // and Update recalculations.
            SelectedAddOnIds.Clear();
            SelectedAddOnIds.AddRange(addOns.Where(x => x.Selected).Select(x => x.AddOnId));

            return true;
        }

        /// <summary>
        /// Ensures an RI operation exists, then builds AvailableRiItems from the stored items plus
        /// one placeholder for each remaining panel part.
        /// </summary>
        private async Task<bool> SetupRI()
        {
            if (!EstimateItem.RepairOperationRIId.HasValue)
            {
                var riPartId = await ValroNixRepository.Current.AddRIAsync(EstimateId, EstimateItem.Id, CancellationToken);
                // AddRIAsync returns the new id. Zero or a negative value fails the setup.
                if (riPartId <= 0)
                    return false;

                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

                EstimateItem.RepairOperationRIId = riPartId;
            }

            // All R&I Parts this panel
            var parts = await ValroNixRepository.Current.LoadPanelParts(PanelId, CancellationToken);
            if (parts == null)
                return false;

            using (PanelRiParts.SuppressChangeNotifications())
            {
                PanelRiParts.Clear();
                PanelRiParts.AddRange(parts);
            }

            // Existing R&I Items
            var selectedRiItems = (await ValroNixRepository.Current.LoadRIItemsAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationRIId, CancellationToken))?.ToList();
            // A null item list fails the setup. An empty list leaves only placeholders.
            if (selectedRiItems == null)
                return false;

            // Fresh list of all the R&I Parts for panel and news up items that don't exist yet
            foreach (var item in selectedRiItems)
                item.Selected = true;

            // With panel parts 1, 2 and 3 and a stored item for part 2, the list becomes the
            // stored part-2 item followed by new items for parts 1 and 3. The new items have Id 0,
            // Quantity 1 and are unselected.
            using (AvailableRiItems.SuppressChangeNotifications())
            {
                AvailableRiItems.Clear();
                AvailableRiItems.AddRange(selectedRiItems);
                AvailableRiItems.AddRange(parts.Where(x => 
                {
                    return !selectedRiItems.Any(y => y.PartId == x.Id);

                }).Select(x => new RIItem
                {
                    Id = 0,
                    Name = x.Name,
                    LaborHours = x.LaborHours,
                    Quantity = 1,
                    Supplement = x.Supplement,
                    PartId = x.Id,
                    Part = x,
                    Selected = false
                }));
            }

            return true;
        }

        /// <summary>
        /// Ensures a REPL operation exists and loads the stored REPL items. Unlike SetupRI, it
        /// creates no placeholders from the panel parts; PanelReplParts is only kept for the view.
        /// </summary>
        private async Task<bool> SetupREPL()
        {
            if (!EstimateItem.RepairOperationREPLId.HasValue)
            {
                var replPartId = await ValroNixRepository.Current.AddREPLAsync(EstimateId, EstimateItem.Id, CancellationToken);
                // Zero or a negative id fails the setup.
                if (replPartId <= 0)
                    return false;

                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

                EstimateItem.RepairOperationREPLId = replPartId;   
            }

            // All REPL Parts this panel
            var parts = await ValroNixRepository.Current.LoadPanelParts(PanelId, CancellationToken);
            if (parts == null)
                return false;

            using (PanelReplParts.SuppressChangeNotifications())
            {
                PanelReplParts.Clear();
                PanelReplParts.AddRange(parts);
            }

            // Existing REPL Items
            var replItems = (await ValroNixRepository.Current.LoadREPLItemsAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationREPLId, CancellationToken))?.ToList();
            if (replItems == null)
                return false;

            foreach (var item in replItems)
                item.Selected = true;

            using (AvailableReplItems.SuppressChangeNotifications())
            {
                AvailableReplItems.Clear();
                AvailableReplItems.AddRange(replItems);
            }

            return true;
        }

        /// <summary>
        /// A failed create does not fail immediately; the HasValue check afterwards decides. When
        /// the load returns null, SublItem becomes a placeholder with Id -1.
        /// </summary>
        private async Task<bool> SetupSUBL() 
        {
            if (!EstimateItem.RepairOperationSUBLId.HasValue)
            {
                //Create new SUBL
                var subl = await ValroNixRepository.Current.AddSUBLRepairOperation(EstimateId, EstimateItem.Id, CancellationToken);
                if (subl != null)
                {
                    await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
                    EstimateItem.RepairOperationSUBLId = subl.Id;
                }
            }

            if (!EstimateItem.RepairOperationSUBLId.HasValue)
                return false;

            SUBLItem sublItem = await ValroNixRepository.Current.LoadCurrentSUBLItemAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationSUBLId.Value, CancellationToken);
            if(sublItem != null)
                SublItem = sublItem;
            else
                SublItem = new SUBLItem { Id = -1 };

            return true;
        }

        /// <summary>
        /// Limits the severities to those priced for sizeId, where 0 allows any size. For example,
        /// prices of severity 1 with size 5, severity 2 with size 5 and severity 3 with size 6 give
        /// severities 1 and 2 for size 5.
        /// </summary>
        private async Task<bool> PopulateSeverityList(int sizeId = 0)
        {
            // Returns false without touching Severities when the matrix data is missing.
            if (RateMatrix?.Prices == null || RateMatrix?.Severities == null)
                return false;

            // The filtering runs on the thread pool; the list itself is updated on the caller's
            // context after the await.
            var severities = await Task.Run(() => 
            {
                var distinctSeverityIds = RateMatrix.Prices.Where(p => sizeId == 0 || sizeId == p.SizeRateMatrixId)
                    .Select(p => p.SeverityRateMatrixId).Distinct();

                // The result keeps the order of RateMatrix.Severities, not the order of the price
                // rows.
                return RateMatrix.Severities.Where(sev => distinctSeverityIds.Contains(sev.Id)).ToList();
            });

            using (Severities.SuppressChangeNotifications())
            {
                Severities.Clear();
                Severities.AddRange(severities);
            }

            return true;
        }

        /// <summary>
        /// Limits the sizes to those priced for severityId, where 0 allows any severity, and
        /// assigns them to the four slots in the order RateMatrix.Sizes gives them.
        /// </summary>
        private async Task<bool> PopulateSizeList(int severityId = 0)
        {
            if (RateMatrix?.Prices == null || RateMatrix?.Sizes == null)
                return false;

            // Task.Run returns the deferred query itself, so Count and each ElementAtOrDefault
            // evaluate it again on the calling thread.
            var selected = await Task.Run(() =>
            {
                var distinctSizeIds = RateMatrix.Prices.Where(p => severityId == 0 || severityId == p.SeverityRateMatrixId).Select(p => p.SizeRateMatrixId).Distinct();
                return RateMatrix.Sizes.Where(si => distinctSizeIds.Contains(si.Id));
            });

            // Anything other than exactly four non-null sizes returns false and leaves the four
            // slots as they were.
            if (selected.Count(x => x != null) != 4)
                return false;

            DimeSize = selected.ElementAtOrDefault(0);
            NklSize = selected.ElementAtOrDefault(1);
            QtrSize = selected.ElementAtOrDefault(2);
            HalfSize = selected.ElementAtOrDefault(3);

            return true;
        }

        /// <summary>
        /// Returns the value of the first price row matching severity, size and this panel. It
        /// returns 0 when no row matches.
        /// </summary>
        private double CalculateRENTARELRateMatrixPrice(int serverityId, int sizeId)
        {
            return RateMatrix.Prices.FirstOrDefault(price =>
            {
                if (price.SeverityRateMatrixId.Equals(serverityId))
                    if (price.SizeRateMatrixId.Equals(sizeId))
                        return price.PanelId == PanelId;

                return false;
            })?.Value ?? 0;
        }

        #region Calculations

        /// <summary>
        /// Delegates to EstimateItemModel and rounds the result to 2 decimals.
        /// </summary>
        private double CalculateRepairPrice(DamageType typeOfDamage, double? laborHours, double? laborRate, double? paintLaborHours, double? paintLaborRate, bool? blend)
        {
            return Math.Round(EstimateItemModel.TotalPriceRepairCalc(typeOfDamage, laborHours, laborRate, paintLaborHours, paintLaborRate, blend), 2);
        }

        /// <summary>
        /// The item's Price is passed on as the override, and the matrix price is looked up
        /// separately. Both go to the model, and the result is rounded to 2 decimals.
        /// </summary>
        private double CalculateRENTARELPrice(DamageType typeOfDamage, double? priceOverride, int oversize, double? oversizePrice, int serverityId, int sizeId, double? discountAmount, double? dicountPercentage)
        {
            var priceFromRateMatrix = CalculateRENTARELRateMatrixPrice(serverityId, sizeId);

            return Math.Round(RepairOperationRENTARELItemModel.TotalPriceCalc(typeOfDamage, false, false, priceOverride, null, 0, false, null, priceFromRateMatrix, oversizePrice, oversize, discountAmount, dicountPercentage), 2);
        }

        /// <summary>
        /// The base price is the override, or the matrix price when there is no override, and it is
        /// clamped at 0. Each selected add-on is rounded, then the sum is rounded. For example,
        /// 12.344 and 7.506 give 12.34 + 7.51 = 19.85.
        /// </summary>
        private double CalculateAddOnPrice(int severityId, int sizeId, double? rentarelPriceOverride, double? rentarelDiscountAmount, double? rentarelDiscountPercent)
        {
            var rentarelPrice = rentarelPriceOverride.HasValue ? rentarelPriceOverride.Value : CalculateRENTARELRateMatrixPrice(severityId, sizeId);
            if (rentarelPrice < 0)
                rentarelPrice = 0;

            var totalAddPrice = 0d;

            foreach (var addOn in AvailableAddOns.Where(a => a.Selected))
            {
                totalAddPrice += Math.Round(RepairOperationAddOnModel.TotalPriceCalc(addOn.Value, addOn.IsMultiplier, rentarelPrice, addOn.MaxPanelValue, rentarelPriceOverride.HasValue, rentarelDiscountAmount ?? 0, rentarelDiscountPercent ?? 0), 2);
            }

            return Math.Round(totalAddPrice, 2);
        }

        /// <summary>
        /// Sums each selected RI item, rounded to 2 decimals, with a null labor rate treated as 0.
        /// </summary>
        private double CalculateRiPrice(double? laborRate)
        {
            var totalRiSum = 0d;

            foreach (var relevantRi in SelectedRiItems)
                totalRiSum += Math.Round(RepairOperationRIPartModel.TotalPriceCalc(relevantRi.LaborHours, laborRate ?? 0, relevantRi.Quantity), 2);

            return Math.Round(totalRiSum, 2);
        }

        /// <summary>
        /// Sums each selected REPL item from its price, labor and paint hours and quantity, using 0
        /// for null rates.
        /// </summary>
        private double CalculateReplPrice(double? laborRate, double? paintRate)
        {
            var totalReplSum = 0d;

            foreach (var relevantRi in SelectedReplItems)
                totalReplSum += Math.Round(RepairOperationREPLPartModel.TotalPriceCalc(relevantRi.Price, relevantRi.LaborHours, laborRate ?? 0, relevantRi.PaintLaborHours, paintRate ?? 0, relevantRi.Quantity), 2);

            return Math.Round(totalReplSum, 2);
        }

        /// <summary>
        /// Uses the view model's current LaborRate rather than a parameter, and does not round the
        /// result.
        /// </summary>
        public double CalculateSublPrice(SUBLItem sublItem)
        {
            return RepairOperationSUBLItemModel.TotalPriceCalc(sublItem.Price, sublItem.LaborHours, this.LaborRate);
        }

        #endregion

        #region Persistance

        /// <summary>
        /// Saves the item's hours, blend and damage type, with the type sent as its int value.
        /// Success means a non-null result.
        /// </summary>
        private async Task<bool> SaveEstimateItem()
        {
            var estimateItem = await ValroNixRepository.Current.SetEstimateItemRepairHours(EstimateId, EstimateItem.Id, EstimateItem.RepairBodyLaborHours,
                EstimateItem.RepairPaintLaborHours, EstimateItem.Blend, (int)EstimateItem.TypeOfDamage, CancellationToken);

            return estimateItem != null;
        }

        /// <summary>
        /// Writes the discount, matrix price id and total into RENTARELItem, then creates it or
        /// updates it depending on its Id. The returned Id is kept so that later saves take the
        /// update path.
        /// </summary>
        private async Task<bool> SaveRENTAREL()
        {
            // Only the field for the current DiscountType is written here; the other field keeps
            // whatever it held.
            if (DiscountType == RentarelDiscountType.Money)
                RENTARELItem.DiscountAmount = Discount;
            else if (DiscountType == RentarelDiscountType.Percentage)
                RENTARELItem.DiscountPercentage = Discount;

            var rateMatrixPrice = RateMatrix.Prices.FirstOrDefault(price =>
            {
                if (price.SeverityRateMatrixId.Equals(RENTARELItem.RateMatrixSeverityId))
                    if (price.SizeRateMatrixId.Equals(RENTARELItem.RateMatrixSizeId))
                        return price.PanelId == PanelId;

                return false;
            });

            // Stores the id of the matching price row, or 0 when the pair is not priced for this
            // panel.
            RENTARELItem.RateMatrixPriceId = rateMatrixPrice != null ? rateMatrixPrice.Id : 0;
            // A Price of 80 sets TotalPrice to 80. A null Price leaves TotalPrice unchanged.
            RENTARELItem.TotalPrice = RENTARELItem.Price ?? RENTARELItem.TotalPrice;

            RENTARELItem rentarelItem;

            // RENTARELItem is always initialized to a new object, but will load depending on the context of initialization. this ensures one is created when saving everytime (possibly creating an extra one)
            if (RENTARELItem.Id == 0)
            {
                // Creating requires RepairOperationRENTARELId. Nullable Value throws
                // InvalidOperationException when it is empty.
                rentarelItem = await ValroNixRepository.Current.SaveRepairOperationRENTARELItemAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationRENTARELId.Value, RENTARELItem, CancellationToken);
            }
            else
            {
                // The update path passes 0 when the operation id is missing.
                rentarelItem = await ValroNixRepository.Current.UpdateRepairOperationRENTARELItemAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationRENTARELId.GetValueOrDefault(0), RENTARELItem, CancellationToken);
            }
            

            // A null result raises a UserError with the failure text, and the save stops.
            if (rentarelItem == null)
            {
                await UserError.Throw(Strings.Exception_RequestToSaveRENTARELItemFailed);
                return false;
            }

            // Local Id reset on completion
            await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

            RENTARELItem.Id = rentarelItem.Id;

            return true;
        }

        /// <summary>
        /// Compares the selected add-ons against OriginalAddOns by matrix add-on id. For example,
        /// originals 5 and 7 with a selection of 7 and 9 remove 5 and add 9. It returns true once
        /// the calls complete, because their results are not checked.
        /// </summary>
        private async Task<bool> SaveAddOn()
        {
            // Update database with past to present values
            var selectedAddons = AvailableAddOns.Where(x => x.Selected).ToList();
            
            var selectedAddonIds = selectedAddons.Select(x => x.AddOnId).ToList();

            // Remove
            var originalAddonIds = OriginalAddOns.Where(x => !selectedAddonIds.Contains(x.RateMatrixAddOnId)).Select(x => x.AddOnId).ToList();
            if (originalAddonIds.Any())
            {
                await ValroNixRepository.Current.RemoveAllAddOnsAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationAddId.GetValueOrDefault(0), originalAddonIds, CancellationToken);
                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
            }

            // Add
            originalAddonIds = OriginalAddOns.Select(x => x.RateMatrixAddOnId).ToList();
            var addons = selectedAddons.Where(x => !originalAddonIds.Contains(x.AddOnId))
                .Select(x => new ViewModels.RepairOperation.AddOn { RateMatrixAddOnId = x.AddOnId, RepairOperationAddId = EstimateItem.RepairOperationAddId.Value }).ToList();
            if (addons.Any())
            {
                await ValroNixRepository.Current.AddAllAddOnsAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationAddId.Value, addons, CancellationToken);
                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);
            }

            // The new baseline reuses the matrix AddOnId as both AddOnId and RateMatrixAddOnId, so
            // the next save compares against this selection.
            using (OriginalAddOns.SuppressChangeNotifications())
            {
                OriginalAddOns.Clear();
                OriginalAddOns.AddRange(selectedAddons.Select(x => new ViewModels.RepairOperation.AddOn 
                { 
                    AddOnId = x.AddOnId, 
                    RateMatrixAddOnId = x.AddOnId, 
                    RepairOperationAddId = EstimateItem.RepairOperationAddId.Value
                }));
            }

            return true;
        }

        /// <summary>
        /// Sends only the selected RI items, so unselected placeholders are never sent. It reads
        /// RepairOperationRIId.Value, which requires the id that SetupRI stores.
        /// </summary>
        private async Task<bool> SaveRI()
        {
            var success = await ValroNixRepository.Current.SaveRIPartsAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationRIId.Value, SelectedRiItems.ToList(), CancellationToken);
            if(success)
                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

            return success;
        }

        /// <summary>
        /// Sends the selected REPL items. The estimate is invalidated only when the save succeeds.
        /// </summary>
        private async Task<bool> SaveREPL()
        {
            var success = await ValroNixRepository.Current.SaveREPLPartsAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationREPLId.GetValueOrDefault(0), SelectedReplItems.ToList(), CancellationToken);
            if (success)
                await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

            return success;
        }

        /// <summary>
        /// Reloads the stored SUBL item and copies the editable fields onto it, keeping its Id.
        /// When nothing is stored, it starts from a placeholder with Id -1, then upserts the
        /// result.
        /// </summary>
        private async Task<bool> SaveSUBL()
        {
            //load sublItems for repair operation
            var sublItem = await ValroNixRepository.Current.LoadCurrentSUBLItemAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationSUBLId.GetValueOrDefault(0), CancellationToken);

            //if item was never initialized
            if (sublItem == null)
            {
                sublItem = new SUBLItem
                {
                    Id = -1
                };
            }

            sublItem.Description = SublItem.Description;
            sublItem.LaborHours = SublItem.LaborHours;
            sublItem.Price = SublItem.Price;
            sublItem.VehiclePanelId = VehiclePanelId;

            //Save into db
            var success = await ValroNixRepository.Current.UpsertSUBLItemAsync(EstimateId, EstimateItem.Id, EstimateItem.RepairOperationSUBLId.Value, sublItem, CancellationToken);
            // A null upsert result fails the save.
            if (success == null)
                return false;

            await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

            return true;
        }

        /// <summary>
        /// A NoDamage item only saves that flag. Any other item saves the item, RENTAREL, add-ons,
        /// RI, REPL and SUBL in that order. The first failure stops the sequence, and the steps
        /// already saved are kept.
        /// </summary>
        private async Task<bool> Save()
        {
            if (EstimateItem.TypeOfDamage == DamageType.NoDamage)
            {
                var success = await ValroNixRepository.Current.SetEstimateItemNoDamageAsync(Estimate.EstimateId, EstimateItem.Id, true, CancellationToken);
                if (!success)
                    return false;
            }
            else
            {
                var isEstimateItemSaved = await SaveEstimateItem();
                if (!isEstimateItemSaved)
                    return false;

                var isDataForRENTAREL = await SaveRENTAREL();
                if (!isDataForRENTAREL)
                    return false;

                var isDataForAddOn = await SaveAddOn();
                if (!isDataForAddOn)
                    return false;

                var isDataForRI = await SaveRI();
                if (!isDataForRI)
                    return false;

                var isDataForREPL = await SaveREPL();
                if (!isDataForREPL)
                    return false;

                var isDataForSUBL = await SaveSUBL();
                if (!isDataForSUBL)
                    return false;
            }

            // A final invalidation runs after either path succeeds.
            await ValroNixRepository.Current.InvalidateEstimate(EstimateId);

            return true;
        }
        #endregion
        #endregion
    }
}
