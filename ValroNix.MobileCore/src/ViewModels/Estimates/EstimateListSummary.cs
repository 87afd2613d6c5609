/*
 * A row view model for one estimate in a list. Each settable property raises a change notification
 * only when its value actually changes. RegisterObservables then turns those raw fields into
 * display strings and flags: each derived value is recomputed whenever any of the fields it
 * watches changes, and is exposed through an ObservableAsPropertyHelper. The five commands each
 * return the instance itself, so whoever subscribes to a command's result learns which row was
 * acted on. The Formatted and Highlight getters read helper fields that are assigned only inside
 * RegisterObservables, so that method must run before those getters are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.API.Client;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class EstimateListSummary : ViewModelBase<EstimateListSummary>
    {
        /// <summary>
        /// Every settable property below follows one pattern: RaiseAndSetIfChanged writes the
        /// backing field and raises a notification only when the new value differs, so assigning
        /// the same value again triggers no recomputation of the derived properties.
        /// </summary>
        private int _id;
        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        private int _accountId;
        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        private int? _writtenByAccountId;
        public int? WrittenByAccountId
        {
            get { return _writtenByAccountId; }
            set { this.RaiseAndSetIfChanged(ref _writtenByAccountId, value); }
        }

        private int _vehicleId;
        public int VehicleId
        {
            get { return _vehicleId; }
            set { this.RaiseAndSetIfChanged(ref _vehicleId, value); }
        }

        private int? _primaryContactId;
        public int? PrimaryContactId
        {
            get { return _primaryContactId; }
            set { this.RaiseAndSetIfChanged(ref _primaryContactId, value); }
        }

        private int? _projectId;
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

        private string _writtenByAccountFirstName;
        public string WrittenByAccountFirstName
        {
            get { return _writtenByAccountFirstName; }
            set { this.RaiseAndSetIfChanged(ref _writtenByAccountFirstName, value); }
        }

        private string _writtenByAccountLastName;
        public string WrittenByAccountLastName
        {
            get { return _writtenByAccountLastName; }
            set { this.RaiseAndSetIfChanged(ref _writtenByAccountLastName, value); }
        }

        private string _vehicleVin;
        public string VehicleVin
        {
            get { return _vehicleVin; }
            set { this.RaiseAndSetIfChanged(ref _vehicleVin, value); }
        }

        private string _vehicleMake;
        public string VehicleMake
        {
            get { return _vehicleMake; }
            set { this.RaiseAndSetIfChanged(ref _vehicleMake, value); }
        }

        private string _vehicleModel;
        public string VehicleModel
        {
            get { return _vehicleModel; }
            set { this.RaiseAndSetIfChanged(ref _vehicleModel, value); }
        }

        private string _vehicleJobNumber;
        public string VehicleJobNumber
        {
            get { return _vehicleJobNumber; }
            set { this.RaiseAndSetIfChanged(ref _vehicleJobNumber, value); }
        }

        private string _vehicleStock;
        public string VehicleStock
        {
            get { return _vehicleStock; }
            set { this.RaiseAndSetIfChanged(ref _vehicleStock, value); }
        }

        /// <summary>
        /// The year is held as a string; FormattedVehicleName keeps only its last two characters.
        /// </summary>
        private string _vehicleYear;
        public string VehicleYear
        {
            get { return _vehicleYear; }
            set { this.RaiseAndSetIfChanged(ref _vehicleYear, value); }
        }

        private string _primaryContactFirstName;
        public string PrimaryContactFirstName
        {
            get { return _primaryContactFirstName; }
            set { this.RaiseAndSetIfChanged(ref _primaryContactFirstName, value); }
        }

        private string _primaryContactLastName;
        public string PrimaryContactLastName
        {
            get { return _primaryContactLastName; }
            set { this.RaiseAndSetIfChanged(ref _primaryContactLastName, value); }
        }

        private string _primaryContactCompanyName;
        public string PrimaryContactCompanyName
        {
            get { return _primaryContactCompanyName; }
            set { this.RaiseAndSetIfChanged(ref _primaryContactCompanyName, value); }
        }

        private string _projectName;
        public string ProjectName
        {
            get { return _projectName; }
            set { this.RaiseAndSetIfChanged(ref _projectName, value); }
        }

        private string _siteName;
        public string SiteName
        {
            get { return _siteName; }
            set { this.RaiseAndSetIfChanged(ref _siteName, value); }
        }

        /// <summary>
        /// A null total is shown as zero currency by FormattedTotalPrice rather than left blank.
        /// </summary>
        private double? _totalPrice;
        public double? TotalPrice
        {
            get { return _totalPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }

        private double? _totalPriceWithTax;
        public double? TotalPriceWithTax
        {
            get { return _totalPriceWithTax; }
            set { this.RaiseAndSetIfChanged(ref _totalPriceWithTax, value); }
        }

        /// <summary>
        /// Affects the supplement badge only when the estimate is not deleted and SupplementDisplay
        /// is zero.
        /// </summary>
        private bool _isLocked;
        public bool IsLocked
        {
            get { return _isLocked; }
            set { this.RaiseAndSetIfChanged(ref _isLocked, value); }
        }

        private int _supplement;
        public int Supplement
        {
            get { return _supplement; }
            set { this.RaiseAndSetIfChanged(ref _supplement, value); }
        }

        /// <summary>
        /// This value, not Supplement, is what FormattedSupplementDisplay reads for the "S" badge.
        /// </summary>
        private int _supplementDisplay;
        public int SupplementDisplay
        {
            get { return _supplementDisplay; }
            set { this.RaiseAndSetIfChanged(ref _supplementDisplay, value); }
        }

        private ROStatusType? _roStatus;
        public ROStatusType? ROStatus
        {
            get { return _roStatus; }
            set { this.RaiseAndSetIfChanged(ref _roStatus, value); }
        }

        /// <summary>
        /// A Deleted status overrides every other badge input and is the only case that turns
        /// HighlightSupplementDisplay on.
        /// </summary>
        private EstimateStatusType _status;
        public EstimateStatusType Status
        {
            get { return _status; }
            set { this.RaiseAndSetIfChanged(ref _status, value); }
        }

        private DateTimeOffset _createdDate;
        public DateTimeOffset CreatedDate
        {
            get { return _createdDate; }
            set { this.RaiseAndSetIfChanged(ref _createdDate, value); }
        }

        private bool _hasInvoice;
        public bool HasInvoice
        {
            get { return _hasInvoice; }
            set { this.RaiseAndSetIfChanged(ref _hasInvoice, value); }
        }

        private bool _isInvoicePaid;
        public bool IsInvoicePaid
        {
            get { return _isInvoicePaid; }
            set { this.RaiseAndSetIfChanged(ref _isInvoicePaid, value); }
        }

        private int? _invoiceNumber;
        public int? InvoiceNumber
        {
            get { return _invoiceNumber; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNumber, value); }
        }

        private bool _roStatusVisible;
        public bool RoStatusVisible
        {
            get { return _roStatusVisible; }
            set { this.RaiseAndSetIfChanged(ref _roStatusVisible, value); }
        }

        private string _assignedTechs;
        public string AssignedTechs
        {
            get { return _assignedTechs; }
            set { this.RaiseAndSetIfChanged(ref _assignedTechs, value); }
        }

        private bool _hasPayableInvoices;
        public bool HasPayableInvoices
        {
            get { return _hasPayableInvoices; }
            set { this.RaiseAndSetIfChanged(ref _hasPayableInvoices, value); }
        }

        private bool _moreVisible;
        public bool MoreVisible
        {
            get { return _moreVisible; }
            set { this.RaiseAndSetIfChanged(ref _moreVisible, value); }
        }

        private bool _addOrViewEstimates;
        public bool AddOrViewEstimates
        {
            get { return _addOrViewEstimates; }
            set { this.RaiseAndSetIfChanged(ref _addOrViewEstimates, value); }
        }

        /// <summary>
        /// These helpers are created through the out parameters of ToProperty in
        /// RegisterObservables; until then they are null and reading the matching getter throws.
        /// </summary>
        private ObservableAsPropertyHelper<string> _formattedVehicleName;
        public string FormattedVehicleName => _formattedVehicleName.Value;

        private ObservableAsPropertyHelper<string> _formattedVin;
        public string FormattedVin => _formattedVin.Value;

        private ObservableAsPropertyHelper<string> _formattedPrimaryContactName;
        public string FormattedPrimaryContactName => _formattedPrimaryContactName.Value;

        private ObservableAsPropertyHelper<string> _formattedWrittenByName;
        public string FormattedWrittenByName => _formattedWrittenByName.Value;

        private ObservableAsPropertyHelper<bool> _highlightSupplementDisplay;
        public bool HighlightSupplementDisplay => _highlightSupplementDisplay.Value;

        private ObservableAsPropertyHelper<string> _formattedProjectSiteName;
        public string FormattedProjectSiteName => _formattedProjectSiteName.Value;

        private ObservableAsPropertyHelper<string> _formattedTotalPrice;
        public string FormattedTotalPrice => _formattedTotalPrice.Value;

        private ObservableAsPropertyHelper<string> _formattedTotalPriceWithTax;
        public string FormattedTotalPriceWithTax => _formattedTotalPriceWithTax.Value;

        private ObservableAsPropertyHelper<string> _formattedSupplementDisplay;
        public string FormattedSupplementDisplay => _formattedSupplementDisplay.Value;

        /// <summary>
        /// List rows have no page title, so an empty string is returned.
        /// </summary>
        public override string Title => string.Empty;

        /// <summary>
        /// No validator is supplied, so this row defines no validation rules.
        /// </summary>
        public override AbstractValidator<EstimateListSummary> Validator => null;

        /// <summary>
        /// Each command completes with this instance as its result, letting a parent list react to
        /// the specific row.
        /// </summary>
        public ReactiveCommand<EstimateListSummary> AcceptCommand { get; private set; }

        public ReactiveCommand<EstimateListSummary> DeleteCommand { get; private set; }

        public ReactiveCommand<EstimateListSummary> RejectCommand { get; private set; }

        public ReactiveCommand<EstimateListSummary> LockCommand { get; private set; }

        public ReactiveCommand<EstimateListSummary> MoreCommand { get; private set;}


        /// <summary>
        /// All setup lives in the overridden hooks below rather than the constructor.
        /// </summary>
        public EstimateListSummary()
        {
        }

        protected override void Initialize()
        {
        }

        protected override void RegisterObservables()
        {
            // Task.FromResult completes immediately, so the command's result is emitted right
            // after execution with no asynchronous work.
            AcceptCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));
            DeleteCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));
            RejectCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));
            LockCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));
            MoreCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));

            // Builds "YY Make Model" from non-blank parts in title case; for example year "2017",
            // make "ford", model "focus" become "17 Ford Focus".
            this.WhenAnyValue(vm => vm.VehicleMake, vm => vm.VehicleModel, vm => vm.VehicleYear, vm => vm.VehicleVin, (make, model, year, vin) =>
            {
                var list = new List<string>();
                // Math.Max keeps Substring in range for years shorter than two characters: "7" has
                // length 1, so the start index is 0 and "7" is kept whole.
                if (!string.IsNullOrWhiteSpace(year))
                    list.Add(year.Substring(Math.Max(0, year.Length - 2)));
                if (!string.IsNullOrWhiteSpace(make))
                    list.Add(make);
                if (!string.IsNullOrWhiteSpace(model))
                    list.Add(model);

                // When every part is blank the list is empty and the result is an empty string;
                // unlike the name formatters there is no "--" placeholder here.
                var name = string.Join(" ", list).Trim().Transform(To.TitleCase);

                return name;
            }).ToProperty(this, vm => vm.FormattedVehicleName, out _formattedVehicleName, string.Empty);

            // A non-empty company name wins and is shown as entered, without title casing;
            // otherwise the person's name is shown as "Last, First".
            this.WhenAnyValue(vm => vm.PrimaryContactFirstName, vm => vm.PrimaryContactLastName, vm => vm.PrimaryContactCompanyName, (first, last, company) =>
            {
                var list = new List<string>();
                // Last name goes first so the joined text reads "Last, First"; if only one name is
                // present, no comma appears.
                if (!string.IsNullOrWhiteSpace(last))
                    list.Add(last);
                if (!string.IsNullOrWhiteSpace(first))
                    list.Add(first);

                // The company check uses IsNullOrEmpty, so a whitespace-only company such as "  "
                // is chosen here, and the next line then replaces it with "--".
                var name = string.IsNullOrEmpty(company) ? string.Join(", ", list).Trim().Transform(To.TitleCase) : company;

                // Blank results fall back to "--" so the list cell never renders empty.
                return string.IsNullOrWhiteSpace(name) ? "--" : name;
            }).ToProperty(this, vm => vm.FormattedPrimaryContactName, out _formattedPrimaryContactName, string.Empty);

            // The author's name reads "First Last" in title case, the opposite order from the
            // contact name, again with "--" when both parts are blank.
            this.WhenAnyValue(vm => vm.WrittenByAccountFirstName, vm => vm.WrittenByAccountLastName, (first, last) =>
            {
                var list = new List<string>();
                if (!string.IsNullOrWhiteSpace(first))
                    list.Add(first);
                if (!string.IsNullOrWhiteSpace(last))
                    list.Add(last);

                var name = string.Join(" ", list).Trim().Transform(To.TitleCase);
                
                return string.IsNullOrWhiteSpace(name) ? "--" : name;
            }).ToProperty(this, vm => vm.FormattedWrittenByName, out _formattedWrittenByName, string.Empty);

            // Joins project and site with ", ", skipping blanks; with only a site set the result
            // is just that site, and with neither it is an empty string.
            this.WhenAnyValue(vm => vm.ProjectName, vm => vm.SiteName, (project, site) =>
            {
                var list = new List<string>();
                if (!string.IsNullOrWhiteSpace(project))
                    list.Add(project);
                if (!string.IsNullOrWhiteSpace(site))
                    list.Add(site);

                var name = string.Join(", ", list).Trim().Transform(To.TitleCase);

                return name;
            }).ToProperty(this, vm => vm.FormattedProjectSiteName, out _formattedProjectSiteName, string.Empty);

            // "C2" formats using the current culture's currency, so 1234.5 shows as "$1,234.50"
            // under en-US, and a null price shows as "$0.00".
            this.WhenAnyValue(vm => vm.TotalPrice, (price) => price.GetValueOrDefault(0).ToString("C2"))
                .ToProperty(this, vm => vm.FormattedTotalPrice, out _formattedTotalPrice, string.Empty);

            // A VIN longer than five characters is shortened to its last five in parentheses, for
            // example a 17-character VIN ending "12345" becomes "(12345)"; five or fewer
            // characters, blank or null are returned unchanged and without parentheses.
            this.WhenAnyValue(vm => vm.VehicleVin, vin => !string.IsNullOrWhiteSpace(vin) && vin.Length > 5 ? "(" + vin.Substring(vin.Length - 5) + ")" : vin)
                .ToProperty(this, vm => vm.FormattedVin, out _formattedVin, string.Empty);

            // Same currency formatting as the pre-tax total, but the helper's initial value is
            // null rather than an empty string.
            this.WhenAnyValue(vm => vm.TotalPriceWithTax, price => price.GetValueOrDefault(0).ToString("C2"))
                .ToProperty(this, vm => vm.FormattedTotalPriceWithTax, out _formattedTotalPriceWithTax, null);

            // The badge is picked in priority order: Deleted gives "A"; otherwise a non-zero
            // SupplementDisplay gives "S" plus the number, so 3 gives "S3" and -1 gives "S-1";
            // otherwise a locked estimate gives "E"; everything else gives "P".
            this.WhenAnyValue(vm => vm.SupplementDisplay, vm => vm.IsLocked, vm => vm.Status, (supplement, locked, status) =>
            {
                return status == EstimateStatusType.Deleted ? "A" : supplement != 0 ? $"S{supplement}" : locked ? "E" : "P";

            }).ToProperty(this, vm => vm.FormattedSupplementDisplay, out _formattedSupplementDisplay, string.Empty);

            // True exactly when the badge above shows "A", so the view can style deleted rows
            // differently.
            this.WhenAnyValue(vm => vm.Status, status => status == EstimateStatusType.Deleted)
                .ToProperty(this, vm => vm.HighlightSupplementDisplay, out _highlightSupplementDisplay, false);
        }
    }
}
