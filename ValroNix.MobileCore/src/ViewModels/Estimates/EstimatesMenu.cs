/*
 * Backs the estimate menu screen. It holds an estimate's identifiers, vehicle, contact, counts,
 * rates and totals as change-notifying properties, turns them into display strings, and exposes
 * the commands the screen invokes. GetEstimateInformationCommand is the loader: it maps a server
 * summary onto this instance and onto Estimate, then reads subscription flags that gate other
 * commands, then starts background loads. The formatted properties are wired in
 * RegisterObservables and recompute whenever their source properties change. Most commands only
 * emit a value for subscribers to act on, while the loader, OperationsCommand, ExportCommand,
 * LockEstimateCommand and the ROStatus subscription call the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ReactiveUI;
using System.Reactive.Linq;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using ValroNix.Models.Enums;
using Humanizer;
using ValroNix.MobileCore.Constants;
using System.Reactive;
using ValroNix.MobileCore.Values;
using System.IO;
using System.Threading;
using ValroNix.MobileCore.ViewModels.Contacts;
using EightBot.BigBang.ViewModel;
using System.Reactive.Subjects;
using System.Reactive.Concurrency;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    /// <summary>
    /// Every settable property below uses RaiseAndSetIfChanged. Assigning an equal value raises no
    /// notification, so it triggers none of the derived labels and none of the ROStatus save.
    /// </summary>
    public class EstimatesMenu : ViewModelBase<EstimatesMenu>
    {
        /// <summary>
        /// Only the (estimateId, fromInvoice) constructor sets this; every other constructor leaves
        /// it false.
        /// </summary>
        public bool FromInvoice { get; private set; }

        /// <summary>
        /// When this is null or not above 0, the loader skips the summary fetch and reports
        /// required information as unfinished. LockEstimateCommand and ProcessApproveROCommand
        /// check only for null and do nothing then. ExportCommand casts it to int, which throws
        /// when it is null.
        /// </summary>
        int? _estimateId;
        /// <summary>
        /// Current EstimaterId
        /// </summary>
        public int? EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        int? _invoiceId;
        /// <summary>
        /// Current InvoiceId
        /// </summary>
        public int? InvoiceId
        {
            get { return _invoiceId; }
            set { this.RaiseAndSetIfChanged(ref _invoiceId, value); }
        }

        int? _invoiceNumber;
        /// <summary>
        /// Current Estimate's Invoice number
        /// </summary>
        public int? InvoiceNumber
        {
            get { return _invoiceNumber; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNumber, value); }
        }

        int _accountId;

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        int _vehicleId;
        public int VehicleId
        {
            get { return _vehicleId; }
            set { this.RaiseAndSetIfChanged(ref _vehicleId, value); }
        }

        /// <summary>
        /// The loader's finished check and VehicleCommand both require a non-null Vehicle whose
        /// VehicleId is above 0. Initialize gives it a fresh Vehicle, so it starts non-null.
        /// </summary>
        Vehicle _vehicle;
        public Vehicle Vehicle
        {
            get { return _vehicle; }
            set { this.RaiseAndSetIfChanged(ref _vehicle, value); }
        }

        int? _primaryContactId;
        public int? PrimaryContactId
        {
            get { return _primaryContactId; }
            set { this.RaiseAndSetIfChanged(ref _primaryContactId, value); }
        }


        Contact _primaryContact;
        public Contact PrimaryContact
        {
            get { return _primaryContact; }
            set { this.RaiseAndSetIfChanged(ref _primaryContact, value); }
        }

        int? _projectId;
        public int? ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        string _projectName;
        public string ProjectName
        {
            get { return _projectName; }
            set { this.RaiseAndSetIfChanged(ref _projectName, value); }
        }

        int? _siteId;
        public int? SiteId
        {
            get { return _siteId; }
            set { this.RaiseAndSetIfChanged(ref _siteId, value); }
        }

        string _siteName;
        public string SiteName
        {
            get { return _siteName; }
            set { this.RaiseAndSetIfChanged(ref _siteName, value); }
        }

        // Photos
        int _photoCount;
        public int PhotoCount
        {
            get { return _photoCount; }
            set { this.RaiseAndSetIfChanged(ref _photoCount, value); }
        }

        ObservableAsPropertyHelper<string> _photoCountFormatted;
        /// <summary>
        /// Unlike the other count labels, this getter falls back to the plain photos label whenever
        /// the helper's value is null or whitespace.
        /// </summary>
        public string PhotoCountFormatted => string.IsNullOrWhiteSpace(_photoCountFormatted.Value)
            ? Strings.EstimatesMenu_Photos
            : _photoCountFormatted.Value;

        // Notes
        int _noteCount;
        public int NoteCount
        {
            get { return _noteCount; }
            set
            {
                this.RaiseAndSetIfChanged(ref _noteCount, value);
            }
        }

        ObservableAsPropertyHelper<string> _noteCountFormatted;
        public string NoteCountFormatted => _noteCountFormatted.Value;

        // Contacts
        int _contactCount;
        public int ContactCount
        {
            get { return _contactCount; }
            set { this.RaiseAndSetIfChanged(ref _contactCount, value); }
        }

        ObservableAsPropertyHelper<string> _contactCountFormatted;
        public string ContactCountFormatted => _contactCountFormatted.Value;

        // Parts
        int? _totalPartCount;
        /// <summary>
        /// This is nullable, and a null count compares false against 0, so the parts label then
        /// shows no count.
        /// </summary>
        public int? TotalPartCount
        {
            get { return _totalPartCount; }
            set { this.RaiseAndSetIfChanged(ref _totalPartCount, value); }
        }

        ObservableAsPropertyHelper<string> _totalPartCountFormatted;
        public string TotalPartCountFormatted => _totalPartCountFormatted.Value;

        //  Status
        EstimateStatusType _status;
        public EstimateStatusType Status
        {
            get { return _status; }
            set { this.RaiseAndSetIfChanged(ref _status, value); }
        }


        /// <summary>
        /// LockEstimateCommand sets this from the server's reply. A null reply leaves the current
        /// value unchanged.
        /// </summary>
        bool _isLocked;
        public bool IsLocked
        {
            get { return _isLocked; }
            set { this.RaiseAndSetIfChanged(ref _isLocked, value); }
        }


        int? _rateMatrixId;
        public int? RateMatrixId
        {
            get { return _rateMatrixId; }
            set { this.RaiseAndSetIfChanged(ref _rateMatrixId, value); }
        }

        double? _laborRate;
        public double? LaborRate
        {
            get { return _laborRate; }
            set { this.RaiseAndSetIfChanged(ref _laborRate, value); }
        }

        double? _paintLaborRate;
        public double? PaintLaborRate
        {
            get { return _paintLaborRate; }
            set { this.RaiseAndSetIfChanged(ref _paintLaborRate, value); }
        }

        double? _pmRate;
        public double? PMRate
        {
            get { return _pmRate; }
            set { this.RaiseAndSetIfChanged(ref _pmRate, value); }
        }

        double? _taxRate;
        public double? TaxRate
        {
            get { return _taxRate; }
            set { this.RaiseAndSetIfChanged(ref _taxRate, value); }
        }

        double? _taxRateLabor;
        public double? TaxRateLabor
        {
            get { return _taxRateLabor; }
            set { this.RaiseAndSetIfChanged(ref _taxRateLabor, value); }
        }

        bool? _taxLabor;
        public bool? TaxLabor
        {
            get { return _taxLabor; }
            set { this.RaiseAndSetIfChanged(ref _taxLabor, value); }
        }

        double? _totalPriceWithTax;
        ObservableAsPropertyHelper<string> _formattedTotalPriceWithTax;

        public double? TotalPriceWithTax
        {
            get { return _totalPriceWithTax; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceWithTax, value); }
        }

        public string FormattedTotalPriceWithTax => _formattedTotalPriceWithTax.Value;

        double? _totalPrice;
        public double? TotalPrice
        {
            get { return _totalPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }

        double? _totalLaborHours;
        public double? TotalLaborHours
        {
            get { return _totalLaborHours; }
            set { this.RaiseAndSetIfChanged(ref _totalLaborHours, value); }
        }

        double? _totalPaintLaborHours;
        public double? TotalPaintLaborHours
        {
            get { return _totalPaintLaborHours; }
            set { this.RaiseAndSetIfChanged(ref _totalPaintLaborHours, value); }
        }

        double? _totalPriceLabor;
        public double? TotalPriceLabor
        {
            get { return _totalPriceLabor; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceLabor, value); }
        }

        double? _totalPriceParts;
        public double? TotalPriceParts
        {
            get { return _totalPriceParts; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceParts, value); }
        }

        double? _totalPriceRentarel;
        public double? TotalPriceRentarel
        {
            get { return _totalPriceRentarel; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceRentarel, value); }
        }

        /// <summary>
        /// Fixed title and message for the read-only free-plan notice. They are public readonly
        /// fields, so they cannot be reassigned after construction.
        /// </summary>
        public readonly string FreeAccountRestrictionAlertTitle = "Notice";
        public readonly string FreeAccountRestrctionMessage = "At this time, your Free plan is limited to read-only.  If you need support, call 800-555-0100.";

        double? _fullVehiclePrice;
        public double? FullVehiclePrice
        {
            get { return _fullVehiclePrice; }
            set { this.RaiseAndSetIfChanged(ref _fullVehiclePrice, value); }
        }

        ObservableAsPropertyHelper<string> _supplementFormatted;

        public string SupplementFormatted => _supplementFormatted.Value;

        int _supplement;
        public int Supplement
        {
            get { return _supplement; }
            set { this.RaiseAndSetIfChanged(ref _supplement, value); }
        }


        /// <summary>
        /// Only this value, not Supplement, feeds SupplementFormatted.
        /// </summary>
        int _supplementDisplay;
        public int SupplementDisplay
        {
            get { return _supplementDisplay; }
            set { this.RaiseAndSetIfChanged(ref _supplementDisplay, value); }
        }

        DateTimeOffset _dateTimeOffset;
        public DateTimeOffset CreatedDate
        {
            get { return _dateTimeOffset; }
            set { this.RaiseAndSetIfChanged(ref _dateTimeOffset, value); }
        }

        /// <summary>
        /// The loader resets this to false at the start of every run. It becomes true only when an
        /// estimate id above 0 was loaded and Vehicle then has a VehicleId above 0.
        /// </summary>
        bool _finishedRequiredInfomation;
        public bool FinishedRequiredInfomation
        {
            get { return _finishedRequiredInfomation; }
            set { this.RaiseAndSetIfChanged(ref _finishedRequiredInfomation, value); }
        }

        DateTimeOffset _startDateOfEstimateRentarelTax;
        public DateTimeOffset StartDateOfEstimateRentarelTax
        {
            get { return _startDateOfEstimateRentarelTax; }
            set { this.RaiseAndSetIfChanged(ref _startDateOfEstimateRentarelTax, value); }
        }

        protected ObservableAsPropertyHelper<string> _totalFormatted;
        public string TotalFormatted => _totalFormatted.Value;

        protected ObservableAsPropertyHelper<string> _totalPriceLaborFormatted;
        public string TotalPriceLaborFormatted => _totalPriceLaborFormatted.Value;

        protected ObservableAsPropertyHelper<string> _totalLaborHoursFormatted;
        public string TotalLaborHoursFormatted => _totalLaborHoursFormatted.Value;

        protected ObservableAsPropertyHelper<string> _totalPricePartsFormatted;
        public string TotalPricePartsFormatted => _totalPricePartsFormatted.Value;

        protected ObservableAsPropertyHelper<string> _totalRENTARELPriceFormatted;
        public string TotalRENTARELPriceFormatted => _totalRENTARELPriceFormatted.Value;

        ObservableAsPropertyHelper<string> _projectAndSiteFormatted;
        public string ProjectAndSiteFormatted => _projectAndSiteFormatted.Value ?? string.Empty;

        protected ObservableAsPropertyHelper<string> _title;
        /// <summary>
        /// The fallback applies only when the helper value is null. The helper is created with
        /// string.Empty as its initial value, and an empty string is not null.
        /// </summary>
        public override string Title => _title.Value ?? Strings.EstimatesMenu_Title;

        ROStatusType? _roStatus;
        /// <summary>
        /// The subscription at the end of RegisterObservables saves every change to a non-null
        /// value to the server.
        /// </summary>
        public ROStatusType? ROStatus
        {
            get { return _roStatus; }
            set { this.RaiseAndSetIfChanged(ref _roStatus, value); }
        }

        bool _roInspectionVisible;
        /// <summary>
        /// This flag and the three below come from subscription access checks at the end of each
        /// load. CreateRoVisible and RoStatusVisible share a single check.
        /// </summary>
        public bool RoInspectionVisible
        {
            get { return _roInspectionVisible; }
            set { this.RaiseAndSetIfChanged(ref _roInspectionVisible, value); }
        }

        bool _createRoVisible;
        public bool CreateRoVisible
        {
            get { return _createRoVisible; }
            set { this.RaiseAndSetIfChanged(ref _createRoVisible, value); }
        }

        bool _roStatusButtonVisible;
        public bool RoStatusVisible
        {
            get { return _roStatusButtonVisible; }
            set { this.RaiseAndSetIfChanged(ref _roStatusButtonVisible, value); }
        }

        bool _createInvoiceVisible;
        public bool CreateInvoiceVisible
        {
            get { return _createInvoiceVisible; }
            set { this.RaiseAndSetIfChanged(ref _createInvoiceVisible, value); }
        }

        bool _addOrViewEstimates;
        /// <summary>
        /// This defaults to false, so OperationsCommand shows the free-plan restriction and returns
        /// false until a completed load grants access.
        /// </summary>
        public bool AddOrViewEstimates
        {
            get { return _addOrViewEstimates; }
            set { this.RaiseAndSetIfChanged(ref _addOrViewEstimates, value); }
        }

        bool _hasInvoice;
        /// <summary>
        /// CreateInvoiceEnabled is derived as the negation of this flag.
        /// </summary>
        public bool HasInvoice
        {
            get { return _hasInvoice; }
            set { this.RaiseAndSetIfChanged(ref _hasInvoice, value); }
        }

        Estimate _estimate;
        /// <summary>
        /// The loader maps the summary into whatever instance this holds, not into a new one. Its
        /// WorkFileSubmitWorkflow value chooses ExportCommand's path.
        /// </summary>
        public Estimate Estimate
        {
            get { return _estimate; }
            set { this.RaiseAndSetIfChanged(ref _estimate, value); }
        }

        ObservableAsPropertyHelper<bool> _createInvoiceEnabled;
        public bool CreateInvoiceEnabled => _createInvoiceEnabled.Value;

        public override FluentValidation.AbstractValidator<EstimatesMenu> Validator
        {
            get { return null; }
        }

        #region Commands

        /// <summary>
        /// A command built with CreateAsyncTask&lt;T&gt; emits its T result to subscribers after it
        /// runs. Most commands here do no work of their own; only the returned value signals the
        /// screen.
        /// </summary>
        public ReactiveCommand<string> VehicleCommand { get; private set; }
        public ReactiveCommand<bool> RatesAndTaxesCommand { get; private set; }
        public ReactiveCommand<bool> ContactsCommand { get; private set; }
        public ReactiveCommand<bool> PhotosCommand { get; private set; }
        public ReactiveCommand<bool> OperationsCommand { get; private set; }
        public ReactiveCommand<Operation> GotoSelectVehiclePanel { get; private set; }
        public ReactiveCommand<Unit> GotoRENTARELType { get; private set; }
        public ReactiveCommand<bool> AssignmentCommand { get; private set; }
        public ReactiveCommand<Unit> LockEstimateCommand { get; private set; }
        public ReactiveCommand<bool> InsuranceCommand { get; private set; }
        public ReactiveCommand<bool> CurrentEstimateTotalCommand { get; private set; }
        public ReactiveCommand<bool> NotesCommand { get; private set; }
        public ReactiveCommand<Unit> EmailEstimateCommand { get; private set; }
        public ReactiveCommand<int?> CreateInvoiceCommand { get; private set; }
        public ReactiveCommand<int> ViewInvoiceCommand { get; private set; }
        public ReactiveCommand<bool> GetEstimateInformationCommand { get; private set; }
        public ReactiveCommand<Unit> ViewEstimateReportCommand { get; private set; }
        public ReactiveCommand<Unit> ApproveROCommand { get; private set; }
        public ReactiveCommand<bool> ProcessApproveROCommand { get; private set; }
        public ReactiveCommand<Unit> ROInspectionCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToNotesCommand { get; private set; }
        public ReactiveCommand<object> DisplayFreeAccountRestriction { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<bool> ExportCommand { get; private set; }
        public ReactiveCommand<Unit> ShowExportConfirmationCommand { get; private set; }
        public ReactiveCommand<EstimateMileRoExportType> ShowEmailExportFlowCommand { get; private set; }


        /// <summary>
        /// This leaves EstimateId null, so the loader treats the menu as having no saved estimate.
        /// </summary>
        public EstimatesMenu()
        {
        }

        public EstimatesMenu(int? estimateId, bool fromInvoice)
        {
            EstimateId = estimateId;
            FromInvoice = fromInvoice;
        }

        /// <summary>
        /// FromInvoice is not set here and stays false.
        /// </summary>
        public EstimatesMenu(int? estimateId, int? projectId, int? siteId)
        {
            EstimateId = estimateId;
            ProjectId = projectId;
            SiteId = siteId;
        }

        /// <summary>
        /// Gets or sets the selected operation.
        /// </summary>
        /// <value>
        /// The selected operation.
        /// </value>
        public Operation SelectedOperation { get; private set; }


        /// <summary>
        /// Initialize this instance.
        /// </summary>
        protected override void Initialize()
        {
            // These non-null starting objects are read by the view model's own code.
            // VehicleCommand and the loader read Vehicle, ExportCommand reads
            // Estimate.WorkFileSubmitWorkflow, and OperationsCommand writes into
            // SelectedOperation.
            Estimate = new Estimate();
            SelectedOperation = new Operation();

            PrimaryContact = new Contact();
            Vehicle = new Vehicle();

            // Publishes this instance through the repository singleton as the current estimates
            // menu. A menu initialized later replaces it there.
            ValroNixRepository.Current.CurrentEstimatesMenu = this;
        }

        /// <summary>
        /// Register Observables/Subscribers, and/or Commands.
        /// </summary>
        protected override void RegisterObservables()
        {
            // A SupplementDisplay of 2 gives EstimatesMenu_SupplementFormat filled with 2. A value
            // of 0 or less gives an empty string.
            _supplementFormatted =
                this.WhenAny(vm => vm.SupplementDisplay, supplment => supplment.Value > 0 ? string.Format(Strings.EstimatesMenu_SupplementFormat, supplment.Value) : string.Empty)
                 .ToProperty(this, vm => vm.SupplementFormatted);

            #region Create Formatted Labels (Inc. Counts)
            // Each count label follows the same rule. A count of 3 gives the label text followed
            // by " (3)", and a count of 0 or less gives the bare label.
            _photoCountFormatted =
                this.WhenAny(vm => vm.PhotoCount, photoCount => photoCount.Value > 0 ? $"{Strings.EstimatesMenu_Photos} ({photoCount.Value})" : Strings.EstimatesMenu_Photos)
                    .ToProperty(this, vm => vm.PhotoCountFormatted);

            _noteCountFormatted =
                this.WhenAny(vm => vm.NoteCount, noteCount => noteCount.Value > 0 ? $"{Strings.EstimatesMenu_Notes} ({noteCount.Value})" : Strings.EstimatesMenu_Notes)
                    .ToProperty(this, vm => vm.NoteCountFormatted);

            _contactCountFormatted =
                    this.WhenAny(vm => vm.ContactCount, contactCount => contactCount.Value > 0 ? $"{Strings.EstimatesMenu_Contacts} ({contactCount.Value})" : Strings.EstimatesMenu_Contacts)
                        .ToProperty(this, vm => vm.ContactCountFormatted);

            // A null TotalPartCount fails the > 0 test, so it shows the bare parts-cost label just
            // as 0 does.
            _totalPartCountFormatted =
                this.WhenAny(vm => vm.TotalPartCount, partsCount => partsCount.Value > 0 ? $"{Strings.EstimatesMenu_PartsCost} ({partsCount.Value})" : Strings.EstimatesMenu_PartsCost)
                        .ToProperty(this, vm => vm.TotalPartCountFormatted);
            #endregion Create Labels

            // Returns the VIN only for a loaded vehicle with a positive VehicleId; otherwise it
            // returns an empty string. The parameter is ignored.
            VehicleCommand =
                ReactiveCommand.CreateAsyncTask<string>(async vin => await Task.FromResult(Vehicle != null && Vehicle.VehicleId > 0 ? Vehicle.Vin : string.Empty));

            // This command and the similar ones below complete at once with a constant or current
            // value. Their only effect is the emitted result that subscribers react to.
            RatesAndTaxesCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            ContactsCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            ViewEstimateReportCommand = ReactiveCommand.CreateAsyncTask<Unit>(_ => Task.FromResult(Unit.Default));

            // The command parameter is object. The cast throws if it is not an
            // EstimateMileRoExportType.
            ShowEmailExportFlowCommand = ReactiveCommand.CreateAsyncTask<EstimateMileRoExportType>(exportType => Task.FromResult((EstimateMileRoExportType)exportType));

            ShowExportConfirmationCommand = ReactiveCommand.CreateAsyncTask<Unit>(_ => Task.FromResult(Unit.Default));

            PhotosCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            GotoRENTARELType = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));

            // This always emits the same SelectedOperation instance. OperationsCommand fills in
            // its vehicle type name and id just before executing it.
            GotoSelectVehiclePanel = ReactiveCommand.CreateAsyncTask<Operation>(async _ => await Task.FromResult(this.SelectedOperation));

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(Unit.Default));

            ApproveROCommand = ReactiveCommand.CreateAsyncTask<Unit>((_) => Task.FromResult(Unit.Default));

            // Parameterless and with no can-execute condition. It is disposed together with
            // ViewModelBindings.
            DisplayFreeAccountRestriction = ReactiveCommand.Create().DisposeWith(this.ViewModelBindings);

            // Chooses where adding an operation leads. It goes to the vehicle panel when the
            // estimate's vehicle has a known vehicle type, and to RENTAREL type selection in every
            // other case. It returns false only when access is denied.
            OperationsCommand = ReactiveCommand.CreateAsyncTask<bool>(async obj =>
            {
                try
                {
                    // The access check sits inside the try, so the finally still runs on this
                    // early return and clears IsLoading.
                    if (!AddOrViewEstimates)
                    {
                        DisplayFreeAccountRestriction.ExecuteIfCan();
                        return false;
                    }

                    // The finally below clears IsLoading on every exit, including when a
                    // repository call throws.
                    this.IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();

                    if (EstimateId.HasValue)
                    {
                        var vehicleTypes = await ValroNixRepository.Current.LoadVehicleTypesAsync(cancellationTokenSource.Token);

                        var estimate = await ValroNixRepository.Current.GetEstimateDetailInformationAsync(_estimateId.Value, cancellationTokenSource.Token, false);

                        // An estimate whose VehicleId is 0 or less skips the vehicle lookup and
                        // falls through to RENTAREL type selection.
                        if (estimate.VehicleId > 0)
                        {
                            Vehicle vehicle = null;

                            vehicle = await ValroNixRepository.Current.LoadVehicleAsync(estimate.VehicleId, cancellationTokenSource.Token);
                            // The app goes to the vehicle panel only when the vehicle has a type
                            // id that is found in the list. Every other case falls through to RENTAREL
                            // type selection.
                            if (vehicle.VehicleTypeId > 0)
                            {
                                // For a vehicle with VehicleTypeId 7, this looks for the entry
                                // whose VehicleTypeId is 7 and copies its Name and id into
                                // SelectedOperation. With no match, the RENTAREL path runs.
                                var vehicleType = vehicleTypes.FirstOrDefault(L => L.VehicleTypeId == vehicle.VehicleTypeId);
                                if (vehicleType != null)
                                {
                                    SelectedOperation.VehicleType = vehicleType.Name;
                                    SelectedOperation.VehicleTypeId = vehicleType.VehicleTypeId;
                                    GotoSelectVehiclePanel.Execute();
                                    return true;
                                }
                            }
                        }
                    }

                    GotoRENTARELType.Execute();
                    return true;
                }
                finally
                {
                    IsLoading = false;
                }
            });

            AssignmentCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            ExportCommand = ReactiveCommand.CreateAsyncTask<bool>(async exportTypeObject =>
            {
                // The parameter arrives as object, and the cast throws InvalidCastException if it
                // is not an EstimateMileRoExportType.
                var exportType = (EstimateMileRoExportType)exportTypeObject;

                // Under the ConfirmFileSent workflow, the export type goes to the email export
                // flow instead. No work file is submitted and IsLoading is not touched.
                if (Estimate.WorkFileSubmitWorkflow == WorkFileSubmitWorkflowType.ConfirmFileSent)
                {
                    ShowEmailExportFlowCommand.Execute(exportType);
                    return true;
                }

                try
                {
                    IsLoading = true;
                    // The explicit cast of the nullable EstimateId throws
                    // InvalidOperationException when it is null. The finally still resets
                    // IsLoading.
                    ValroNixRepository.Current.WorkFileSubmit((int)EstimateId, exportType, new CancellationToken());

                    // Runs after WorkFileSubmit returns, signalling subscribers to show the export
                    // confirmation.
                    ShowExportConfirmationCommand.Execute();
                    return true;
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // Asks the server to update the estimate's lock and then mirrors the returned
            // IsLocked. Without an EstimateId, it only sets and clears IsLoading.
            LockEstimateCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsLoading = true;

                    if (EstimateId.HasValue)
                    {
                        var cancellationTokenSource = new CancellationTokenSource();

                        var savedEstimate = await ValroNixRepository.Current.UpdateEstimateLockAsync(EstimateId.Value, cancellationTokenSource.Token);
                        if (savedEstimate != null)
                            IsLocked = savedEstimate.IsLocked;
                    }
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // Approving only assigns ROStatus.ALS here, and that assignment triggers the ROStatus
            // save subscription. If ROStatus is already ALS, nothing changes and no save happens.
            // It returns false when there is no EstimateId.
            ProcessApproveROCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ =>
            {
                try
                {
                    IsLoading = true;
                    if (EstimateId.HasValue)
                    {
                        ROStatus = ROStatusType.ALS;
                        return true;
                    }
                    return false;
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // AuthenticationException from this command is passed to CatchAndThrowUserError with
            // the authentication-failure title and message strings.
            this.ProcessApproveROCommand.CatchAndThrowUserError<AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            InsuranceCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            CurrentEstimateTotalCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            NotesCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            EmailEstimateCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));

            // Emits the current EstimateId, which may be null.
            CreateInvoiceCommand = ReactiveCommand.CreateAsyncTask<int?>(async _ => await Task.FromResult(EstimateId));

            // The parameter is unboxed to int, so it must be a boxed int. A null parameter or one
            // of any other type throws.
            ViewInvoiceCommand = ReactiveCommand.CreateAsyncTask<int>(async invoiceId => await Task.FromResult((int)invoiceId));

            // Can execute only while not already executing, so a second load cannot start while
            // one is running.
            GetEstimateInformationCommand = ReactiveCommand.CreateAsyncTask<bool>(
                this.WhenAnyObservable(x => x.GetEstimateInformationCommand.IsExecuting).Select(x => !x),
                async (obj) =>
                {
                    bool finishedRequirements = false;
                    var cancellationTokenSource = new CancellationTokenSource();
                    try
                    {
                        IsLoading = true;

                        // Reset before any awaits, so bindings see unfinished during the whole
                        // load.
                        FinishedRequiredInfomation = false;

                        // Fetched on every run, even when there is no estimate id.
                        StartDateOfEstimateRentarelTax = await ValroNixRepository.Current.GetStartDateOfEstimateRentarelTax();

                        if (EstimateId.HasValue && EstimateId.Value > 0)
                        {
                            // The true third argument differs from the false passed by
                            // OperationsCommand's detail call.
                            var result = await ValroNixRepository.Current.GetEstimateSummaryInformationAsync((int)EstimateId, cancellationTokenSource.Token, true);

                            if (result != null)
                            {
                                // The menu mapping runs first and the Estimate mapping second,
                                // both from the same summary. A null result leaves both as they
                                // were, but the vehicle check below still runs.
                                new EstimateSummaryModelToEstimatesMenu().Map(result, this);
                                new EstimateSummaryModelToEstimate().Map(result, this.Estimate);
                            }

                            // For example, a summary that leaves Vehicle with VehicleId 34 gives
                            // true, while VehicleId 0 gives false.
                            FinishedRequiredInfomation = finishedRequirements = (Vehicle != null && Vehicle.VehicleId > 0);
                        }
                        else
                        {
                            FinishedRequiredInfomation = finishedRequirements = false;
                        }

                        // These subscription checks run after the summary, one at a time, and they
                        // still run when there is no estimate id.
                        RoInspectionVisible = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_PanelSelection_Inspection);

                        CreateRoVisible = RoStatusVisible = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_EstimateMenu_RepairOrderStatus);

                        CreateInvoiceVisible = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_EstimateMenu_Invoice);

                        AddOrViewEstimates = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Access_Estimates_AddOrViewEstimates);
                    }
                    finally
                    {
                        IsLoading = false;
                    }

                    // These loads start after IsLoading has already been cleared. FireAndForget
                    // starts each task without awaiting it, so the command does not wait for these
                    // loads to finish.
                    var parallelActions = new List<Action>
                    {
                        () => ValroNixRepository.Current.LoadUserClassificationsAsync(cancellationTokenSource.Token, false).FireAndForget()
                        ,() => ValroNixRepository.Current.LoadRateMatriciesAsync(cancellationTokenSource.Token).FireAndForget()
                        ,() => ValroNixRepository.Current.LoadVehicleTypesAsync(cancellationTokenSource.Token).FireAndForget()
                        ,() => ValroNixRepository.Current.LoadVehicleColors(cancellationTokenSource.Token).FireAndForget()
                        ,() => ValroNixRepository.Current.GetVehicleMakes(cancellationTokenSource.Token).FireAndForget()
                    };

                    // The model list is requested only when Vehicle has a non-empty Make at this
                    // point, which is after the summary mapping.
                    if (Vehicle != null && !string.IsNullOrEmpty(Vehicle.Make))
                        parallelActions.Add(() => ValroNixRepository.Current.GetVehicleModelsByMakeName(Vehicle.Make, cancellationTokenSource.Token).FireAndForget());

                    // The four matrix loads are added only when a rate matrix id is known after
                    // mapping.
                    if (RateMatrixId.HasValue)
                    {
                        parallelActions.Add(() => ValroNixRepository.Current.LoadRateMatrixAsync((int)RateMatrixId, cancellationTokenSource.Token).FireAndForget());
                        parallelActions.Add(() => ValroNixRepository.Current.LoadAddOnRateMatricies((int)RateMatrixId, cancellationTokenSource.Token).FireAndForget());
                        parallelActions.Add(() => ValroNixRepository.Current.LoadSeverityRateMatricies((int)RateMatrixId, cancellationTokenSource.Token).FireAndForget());
                        parallelActions.Add(() => ValroNixRepository.Current.LoadSizeRateMatricies((int)RateMatrixId, cancellationTokenSource.Token).FireAndForget());
                    }

                    // As this is already a background task, we can call paralle/tasks without having to worry about the UI thread hanging
                    System.Threading.Tasks.Parallel.Invoke(new ParallelOptions { MaxDegreeOfParallelism = 3 }, parallelActions.ToArray());

                    // The result reflects only the vehicle check above and does not depend on any
                    // of the background loads.
                    return finishedRequirements;
                });

            ROInspectionCommand = ReactiveCommand.CreateAsyncTask<Unit>(async roStatusType => await Task.FromResult(Unit.Default));

            NavigateToNotesCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));

            // Follows Vehicle.Title through the Vehicle property, so it also updates when Vehicle
            // is replaced with another object.
            _title = this.WhenAnyValue(vm => vm.Vehicle.Title).ToProperty(this, vm => vm.Title, string.Empty);

            // Uses "C2", currency with two decimals in the current culture. For example, 1234.5
            // becomes 1,234.50 with the culture's currency symbol, and null becomes an empty
            // string.
            this._formattedTotalPriceWithTax = this.WhenAnyValue(vm => vm.TotalPriceWithTax, tpwt => tpwt.HasValue ? tpwt.Value.ToString("C2") : string.Empty)
                .ToProperty(this, vm => vm.FormattedTotalPriceWithTax, string.Empty);

            // Sums the RENTAREL total and the estimate's FullVehiclePrice (not this view model's
            // FullVehiclePrice), treating null as 0. For example, 150 and null give 150 as
            // currency. A sum of zero or less shows "--".
            _totalRENTARELPriceFormatted =
                this.WhenAny(vm => vm.TotalPriceRentarel, vm => vm.Estimate.FullVehiclePrice, (totalRENTARELPrice, fullVehiclePrice) =>
                {
                    var total = (totalRENTARELPrice.Value ?? 0) + (fullVehiclePrice.Value ?? 0);
                    return total > 0 ? $"{total:C}" : "--";
                })
                .ToProperty(this, vm => vm.TotalRENTARELPriceFormatted);

            _totalPriceLaborFormatted =
                this.WhenAny(vm => vm.TotalPriceLabor, totalPriceLabor =>
                {
                    // Only null shows "--"; a labor total of 0 still formats as zero currency.
                    // This differs from the RENTAREL total, which shows "--" for zero.
                    return totalPriceLabor.Value == null ? "--" : $"{totalPriceLabor.Value:C}";
                })
                .ToProperty(this, vm => vm.TotalPriceLaborFormatted);

            _totalPricePartsFormatted =
                this.WhenAny(vm => vm.TotalPriceParts, totalPriceParts =>
                {
                    // Like the labor total, null gives "--" and 0 gives zero currency.
                    return totalPriceParts.Value == null ? "--" : $"{totalPriceParts.Value:C}";
                })
                .ToProperty(this, vm => vm.TotalPricePartsFormatted);

            _totalLaborHoursFormatted =
                this.WhenAnyValue(vm => vm.TotalLaborHours, vm => vm.TotalPaintLaborHours, (bodyHrs, paintHrs) =>
                {
                    // Shows "--" only when both hours are null; otherwise it adds them with null
                    // counted as 0. For example, 2.5 body hours and null paint hours give "2.50",
                    // and 2.5 and 1.25 give "3.75".
                    return bodyHrs == null && paintHrs == null ? "--" : string.Format("{0:N2}", (bodyHrs ?? 0) + (paintHrs ?? 0));
                })
                .ToProperty(this, vm => vm.TotalLaborHoursFormatted);

            _totalFormatted =
                this.WhenAny(vm => vm.TotalPrice, totalPrice =>
                {
                    // The overall total follows the same rule: null gives "--" and any number,
                    // including 0, gives currency.
                    return totalPrice.Value == null ? "--" : $"{totalPrice.Value:C}";
                })
                .ToProperty(this, vm => vm.TotalFormatted);

            // With project "Main" and site "North", this gives "Main - North". With site null it
            // gives "Main". With project null it gives an empty string, even when a site name is
            // set.
            this._projectAndSiteFormatted =
                this.WhenAny(x => x.ProjectName, x => x.SiteName, (p, s) =>
                    p.Value == null || s.Value == null ? (p.Value == null ? string.Empty : p.Value) : "{0} - {1}".FormatWith(p.Value, s.Value))
                .ToProperty(this, x => x.ProjectAndSiteFormatted);

            // The filter reads the ROStatus property itself, so null values are never saved. When
            // EstimateId is null, -1 is sent as the id.
            this.WhenAnyValue(vm => vm.ROStatus).Where(vm => ROStatus.HasValue).Subscribe(async status =>
            {
                // Save new status RO in estimate
                var response = await ValroNixRepository.Current.UpdateEstimateROStatusAsync(EstimateId ?? -1, (ROStatusType)status, CancellationToken);

                // A null response is reported to the user as a UserError with a network message.
                // The local ROStatus keeps its new value.
                if (response == null)
                {
                    await UserError.Throw("Could not modify Repair Order on this estimate. Please check your network connection.");
                }
            });

            // The initial value is false until the first HasInvoice value arrives. After that,
            // creating an invoice is enabled exactly when HasInvoice is false.
            this._createInvoiceEnabled = this.WhenAnyValue(vm => vm.HasInvoice, hasInvoice => !hasInvoice)
                .ToProperty(this, vm => vm.CreateInvoiceEnabled, false);
        }
        #endregion

    }
}
