/*
 * Holds one estimate's data as change-notifying properties and turns it into display text for the
 * user interface. Each setter goes through RaiseAndSetIfChanged, so writing an equal value raises
 * no notification; the rate text setters also parse their text into the matching numeric rate, and
 * tax percentages are stored as fractions. RegisterObservables wires the derived values:
 * WhenAnyValue chains watch the raw properties and publish formatted strings through
 * ObservableAsPropertyHelper fields, and some derived values feed others, such as the two
 * formatted prices behind DisplayPrice. The full-vehicle price is kept in step in both directions
 * between its text and numeric forms. The five commands only emit the estimate id, true or
 * Unit.Default for subscribers to act on.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    /// <summary>
    /// Overrides Validator, Title and RegisterObservables from ViewModelBase&lt;Estimate&gt;; every
    /// derived read-only property below depends on the last of these having run.
    /// </summary>
    public class Estimate : ViewModelBase<Estimate>
    {
        /// <summary>
        /// These fields are protected, so subclasses can assign them directly; a direct assignment
        /// bypasses RaiseAndSetIfChanged and raises no change notification.
        /// </summary>
        protected int _estimateId;
        protected int _accountId;
        protected int _vehicleId;
        protected string _vin;
        protected string _year;
        protected string _make;
        protected string _model;
        /// <summary>
        /// This and the other ObservableAsPropertyHelper fields start null and are assigned only by
        /// ToProperty in RegisterObservables; the matching getters read .Value, so reading one
        /// before that method runs throws a NullReferenceException.
        /// </summary>
        protected ObservableAsPropertyHelper<string> _vehicleDescriptionFormatted;
        private int _photoCount;
        private int _supplementDisplay;
        private EstimateStatusType _status;
        private ROStatusType? _roStatus;
        protected ObservableAsPropertyHelper<string> _title;
        private double? _perVehiclePrice;
        private bool _isLocked;
        protected ObservableAsPropertyHelper<string> _statusFormatted;
        protected ObservableAsPropertyHelper<string> _amPmFormatted;
        protected ObservableAsPropertyHelper<string> _dateTimeFormatted;
        protected ObservableAsPropertyHelper<string> _DateTimeWithAmPmFormatted;
        private string _rateMatrixField;
        private int? _rateMatrixId;
        private double? _totalPrice;
        private double? _totalPriceWithTax;
        private double? _totalPriceLabor;
        private double? _totalPricePaintLabor;
        private double? _totalPriceParts;
        private double? _totalPriceRentarel;
        private double? _totalLaborHours;
        private double? _totalReplLaborHours;
        private double? _laborRate;
        private double? _paintLaborRate;
        private double? _totalPaintLaborHours;
        private double? _pmRate;
        private double? _taxRate;
        private double? _taxRateLabor;
        private bool _taxLabor;
        /// <summary>
        /// Backing text for LaborRateField, not for a separate body rate property.
        /// </summary>
        private string _bodyLaborRateField;
        private string _paintLaborRateField;
        private string _pmRateField;
        private string _taxRateField;
        private string _taxRateLaborField;
        /// <summary>
        /// FullVehiclePrice and FullVehiclePriceField are kept in step by two subscriptions in
        /// RegisterObservables, not by their setters.
        /// </summary>
        private double? _fullVehiclePrice;
        private string _fullVehiclePriceField;
        private DateTimeOffset? _createdDate;
        protected ObservableAsPropertyHelper<string> _primaryContactNameFormatted;
        private Contact _primaryContact;
        private string _primaryContactFirstName;
        private string _primaryContactLastName;
        private int? _primaryContactId;
        protected ObservableAsPropertyHelper<string> _contactOrCompanyNameFormatted;
        private int? _projectId;
        private string _projectName;
        private int? _siteId;
        private string _siteName;
        protected ObservableAsPropertyHelper<string> _projectSiteFormatted;
        private double? _repairOperationRENTARELAddTotalPrice;
        private bool _roStatusVisible;
        private bool _moreVisible;
        private CommissionType _commissionType;
        private PaymentType _paymentType;
        private bool _hasInvoice;
        private int? _invoiceId;
        private int? _invoiceNumber;
        private bool _hasTechCommissions;
        private bool _showExportButtons;
        private WorkFileSubmitWorkflowType _workFileSubmitWorkflow;
        private ObservableAsPropertyHelper<string> _totalFormatted;
        private ObservableAsPropertyHelper<string> _perVehiclePriceFormatted;
        private ObservableAsPropertyHelper<string> _displayPrice;
        private string _signatureUrl;
        protected ObservableAsPropertyHelper<string> _totalPriceWithTaxFormatted;
        protected ObservableAsPropertyHelper<string> _displayPriceWithTax;
        protected ObservableAsPropertyHelper<string> _totalPriceRentarelFormatted;
        /// <summary>
        /// Holds a number rather than text, and it starts at 0 through the initial value passed to
        /// ToProperty.
        /// </summary>
        protected ObservableAsPropertyHelper<double> _paintSuppliesPrice;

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

        public int AccountId
        {
            get
            {
                return _accountId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _accountId, value);
            }
        }

        public int VehicleId
        {
            get
            {
                return _vehicleId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _vehicleId, value);
            }
        }

        public string Vin
        {
            get
            {
                return _vin;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _vin, value);
            }
        }

        /// <summary>
        /// Kept as text; the vehicle description and the title show only its last two characters
        /// when it is longer than two.
        /// </summary>
        public string Year
        {
            get
            {
                return _year;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _year, value);
            }
        }

        public string Make
        {
            get
            {
                return _make;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _make, value);
            }
        }

        public string Model
        {
            get
            {
                return _model;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _model, value);
            }
        }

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
        /// Drives StatusFormatted: a positive value shows as "S" plus the number, and zero or less
        /// falls back to the lock state.
        /// </summary>
        public int SupplementDisplay
        {
            get
            {
                return _supplementDisplay;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _supplementDisplay, value);
            }
        }

        public EstimateStatusType Status
        {
            get
            {
                return _status;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _status, value);
            }
        }

        public ROStatusType? ROStatus
        {
            get
            {
                return _roStatus;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _roStatus, value);
            }
        }

        /// <summary>
        /// The setter is internal, so only this assembly sets it; when it has a value, its
        /// formatted text replaces the total in DisplayPrice and DisplayPriceWithTax.
        /// </summary>
        public double? PerVehiclePrice
        {
            get
            {
                return _perVehiclePrice;
            }
            internal set
            {
                this.RaiseAndSetIfChanged(ref _perVehiclePrice, value);
            }
        }

        /// <summary>
        /// Read by StatusFormatted only when SupplementDisplay is zero or less.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _isLocked, value);
            }
        }

        public string RateMatrixField
        {
            get
            {
                return _rateMatrixField;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _rateMatrixField, value);
            }
        }

        public int? RateMatrixId
        {
            get
            {
                return _rateMatrixId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _rateMatrixId, value);
            }
        }

        /// <summary>
        /// Internal setter; TotalFormatted renders a null total as an empty string.
        /// </summary>
        public double? TotalPrice
        {
            get
            {
                return _totalPrice;
            }
            internal set
            {
                this.RaiseAndSetIfChanged(ref _totalPrice, value);
            }
        }

        public double? TotalPriceWithTax
        {
            get
            {
                return _totalPriceWithTax;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalPriceWithTax, value);
            }
        }

        public double? TotalPriceLabor
        {
            get
            {
                return _totalPriceLabor;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalPriceLabor, value);
            }
        }

        public double? TotalPricePaintLabor
        {
            get
            {
                return _totalPricePaintLabor;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalPricePaintLabor, value);
            }
        }

        public double? TotalPriceParts
        {
            get
            {
                return _totalPriceParts;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalPriceParts, value);
            }
        }

        /// <summary>
        /// Added to FullVehiclePrice for TotalPriceRentarelFormatted, with null counting as 0.
        /// </summary>
        public double? TotalPriceRentarel
        {
            get
            {
                return _totalPriceRentarel;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalPriceRentarel, value);
            }
        }

        public double? TotalLaborHours
        {
            get
            {
                return _totalLaborHours;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalLaborHours, value);
            }
        }

        public double? TotalReplLaborHours
        {
            get
            {
                return _totalReplLaborHours;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalReplLaborHours, value);
            }
        }

        /// <summary>
        /// Usually set through LaborRateField, which parses its text into this value.
        /// </summary>
        public double? LaborRate
        {
            get
            {
                return _laborRate;
            }
            internal set
            {
                this.RaiseAndSetIfChanged(ref _laborRate, value);
            }
        }

        public double? PaintLaborRate
        {
            get
            {
                return _paintLaborRate;
            }
            internal set
            {
                this.RaiseAndSetIfChanged(ref _paintLaborRate, value);
            }
        }

        /// <summary>
        /// Multiplied by PMRate to give PaintSuppliesPrice.
        /// </summary>
        public double? TotalPaintLaborHours
        {
            get
            {
                return _totalPaintLaborHours;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _totalPaintLaborHours, value);
            }
        }

        /// <summary>
        /// Internal setter, normally fed by PMRateField.
        /// </summary>
        public double? PMRate
        {
            get
            {
                return _pmRate;
            }
            internal set
            {
                this.RaiseAndSetIfChanged(ref _pmRate, value);
            }
        }

        /// <summary>
        /// Holds a fraction, not a percentage: TaxRateField divides the parsed text by 100.
        /// </summary>
        public double? TaxRate
        {
            get
            {
                return _taxRate;
            }
            internal set
            {
                this.RaiseAndSetIfChanged(ref _taxRate, value);
            }
        }

        public double? TaxRateLabor
        {
            get
            {
                return _taxRateLabor;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _taxRateLabor, value);
            }
        }

        public bool TaxLabor
        {
            get
            {
                return _taxLabor;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _taxLabor, value);
            }
        }

        public string LaborRateField
        {
            get
            {
                return _bodyLaborRateField;
            }
            set
            {
                // The numeric rate is written before the text is stored, so by the time
                // LaborRateField raises its change, LaborRate already matches it. The parse also
                // runs when the text is unchanged.
                this.LaborRate = value.ParseNullable(double.TryParse);
                this.RaiseAndSetIfChanged(ref _bodyLaborRateField, value);
            }
        }

        public string PaintLaborRateField
        {
            get
            {
                return _paintLaborRateField;
            }
            set
            {
                // Same order as LaborRateField: the parsed paint rate is set first, then the text.
                this.PaintLaborRate = value.ParseNullable(double.TryParse);
                this.RaiseAndSetIfChanged(ref _paintLaborRateField, value);
            }
        }

        public string PMRateField
        {
            get
            {
                return _pmRateField;
            }
            set
            {
                // PMRate follows the text as parsed, and through it PaintSuppliesPrice is
                // recalculated.
                this.PMRate = value.ParseNullable(double.TryParse);
                this.RaiseAndSetIfChanged(ref _pmRateField, value);
            }
        }

        public string TaxRateField
        {
            get
            {
                return _taxRateField;
            }
            set
            {
                // The text is a percentage, so "8.25" parses to 8.25 and is stored as 0.0825. A
                // parse that yields no value sets TaxRate to null instead of keeping the old rate.
                var parsedTax = value.ParseNullable(double.TryParse);
                this.TaxRate = parsedTax.HasValue ? parsedTax/100 : null;
                
                this.RaiseAndSetIfChanged(ref _taxRateField, value);
            }
        }

        public string TaxRateLaborField
        {
            get
            {
                return _taxRateLaborField;
            }
            set
            {
                // Same percent-to-fraction rule as TaxRateField: "10" becomes 0.1 in TaxRateLabor,
                // and a missing parse result clears it to null.
                var parsedTax = value.ParseNullable(double.TryParse);
                this.TaxRateLabor = parsedTax.HasValue ? parsedTax / 100 : null;
                
                this.RaiseAndSetIfChanged(ref _taxRateLaborField, value);
            }
        }

        public double? FullVehiclePrice
        {
            get
            {
                return _fullVehiclePrice;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _fullVehiclePrice, value);
            }
        }

        public string FullVehiclePriceField
        {
            get
            {
                return _fullVehiclePriceField;
            }
            set
            {
                // This setter does no parsing; a subscription in RegisterObservables turns the
                // text into FullVehiclePrice.
                this.RaiseAndSetIfChanged(ref _fullVehiclePriceField, value);
            }
        }

        /// <summary>
        /// Source of AmPmFormatted and DateTimeFormatted, which are both shown in local time.
        /// </summary>
        public DateTimeOffset? CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _createdDate, value);
            }
        }

        /// <summary>
        /// When its CompanyName is not empty, it wins over the contact's formatted name in
        /// ContactOrCompanyNameFormatted.
        /// </summary>
        public Contact PrimaryContact
        {
            get
            {
                return _primaryContact;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _primaryContact, value);
            }
        }

        /// <summary>
        /// Together with PrimaryContactLastName, builds PrimaryContactNameFormatted, with the last
        /// name first.
        /// </summary>
        public string PrimaryContactFirstName
        {
            get
            {
                return _primaryContactFirstName;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _primaryContactFirstName, value);
            }
        }

        public string PrimaryContactLastName
        {
            get
            {
                return _primaryContactLastName;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _primaryContactLastName, value);
            }
        }

        public int? PrimaryContactId
        {
            get
            {
                return _primaryContactId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _primaryContactId, value);
            }
        }

        public int? ProjectId
        {
            get
            {
                return _projectId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _projectId, value);
            }
        }

        /// <summary>
        /// Combined with SiteName into ProjectSiteFormatted.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _projectName, value);
            }
        }

        public int? SiteId
        {
            get
            {
                return _siteId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _siteId, value);
            }
        }

        public string SiteName
        {
            get
            {
                return _siteName;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _siteName, value);
            }
        }

        public double? RepairOperationRENTARELAddTotalPrice
        {
            get
            {
                return _repairOperationRENTARELAddTotalPrice;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _repairOperationRENTARELAddTotalPrice, value);
            }
        }

        public bool RoStatusVisible
        {
            get
            {
                return _roStatusVisible;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _roStatusVisible, value);
            }
        }

        public bool MoreVisible
        {
            get
            {
                return _moreVisible;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _moreVisible, value);
            }
        }

        public CommissionType CommissionType
        {
            get
            {
                return _commissionType;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _commissionType, value);
            }
        }

        public PaymentType PaymentType
        {
            get
            {
                return _paymentType;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _paymentType, value);
            }
        }

        public bool HasInvoice
        {
            get
            {
                return _hasInvoice;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _hasInvoice, value);
            }
        }

        public int? InvoiceId
        {
            get
            {
                return _invoiceId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _invoiceId, value);
            }
        }

        public int? InvoiceNumber
        {
            get
            {
                return _invoiceNumber;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _invoiceNumber, value);
            }
        }

        public bool HasTechCommissions
        {
            get
            {
                return _hasTechCommissions;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _hasTechCommissions, value);
            }
        }

        public bool ShowExportButtons
        {
            get
            {
                return _showExportButtons;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _showExportButtons, value);
            }
        }

        public WorkFileSubmitWorkflowType WorkFileSubmitWorkflow
        {
            get
            {
                return _workFileSubmitWorkflow;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _workFileSubmitWorkflow, value);
            }
        }

        public string SignatureUrl
        {
            get
            {
                return _signatureUrl;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _signatureUrl, value);
            }
        }

        #region New

        /// <summary>
        /// Returns null, so no validation rules are supplied for this view model.
        /// </summary>
        public override AbstractValidator<Estimate> Validator
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Read-only; its text changes only when TotalPrice changes, through the pipeline built in
        /// RegisterObservables.
        /// </summary>
        public string TotalFormatted
        {
            get
            {
                return _totalFormatted.Value;
            }
        }

        public string PerVehiclePriceFormatted
        {
            get
            {
                return _perVehiclePriceFormatted.Value;
            }
        }

        /// <summary>
        /// Shows the per-vehicle price text when there is one, and otherwise the total.
        /// </summary>
        public string DisplayPrice
        {
            get
            {
                return _displayPrice.Value;
            }
        }

        public string PrimaryContactNameFormatted
        {
            get
            {
                return _primaryContactNameFormatted.Value;
            }
        }

        public string ContactOrCompanyNameFormatted
        {
            get
            {
                return _contactOrCompanyNameFormatted.Value;
            }
        }

        public string StatusFormatted
        {
            get
            {
                return _statusFormatted.Value;
            }
        }

        public string ProjectSiteFormatted
        {
            get
            {
                return _projectSiteFormatted.Value;
            }
        }

        public string VehicleDescriptionFormatted
        {
            get
            {
                return _vehicleDescriptionFormatted.Value;
            }
        }

        /// <summary>
        /// Same year, make and model text as VehicleDescriptionFormatted, except that a leading
        /// space is kept when the year is empty.
        /// </summary>
        public override string Title
        {
            get
            {
                return _title.Value;
            }
        }

        public string AmPmFormatted
        {
            get
            {
                return _amPmFormatted.Value;
            }
        }

        public string DateTimeFormatted
        {
            get
            {
                return _dateTimeFormatted.Value;
            }
        }

        public string DateTimeWithAmPmFormatted
        {
            get
            {
                return _DateTimeWithAmPmFormatted.Value;
            }
        }

        /// <summary>
        /// Emits EstimateId as read when the command runs, not as it was when the command was
        /// created.
        /// </summary>
        public ReactiveCommand<int> AcceptCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<int> DeleteCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Always produces true and changes no state here.
        /// </summary>
        public ReactiveCommand<bool> RejectCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Emits only Unit.Default; this command does not change IsLocked.
        /// </summary>
        public ReactiveCommand<Unit> LockCommand
        {
            get;
            private set;
        }

        public ReactiveCommand<int> MoreCommand
        {
            get;
            private set;
        }

        public string TotalPriceWithTaxFormatted
        {
            get
            {
                return _totalPriceWithTaxFormatted.Value;
            }
        }

        public string DisplayPriceWithTax
        {
            get
            {
                return _displayPriceWithTax.Value;
            }
        }

        public string TotalPriceRentarelFormatted
        {
            get
            {
                return _totalPriceRentarelFormatted.Value;
            }
        }

        /// <summary>
        /// A raw number, not formatted text: PMRate times TotalPaintLaborHours.
        /// </summary>
        public double PaintSuppliesPrice
        {
            get
            {
                return _paintSuppliesPrice.Value;
            }
        }

        #endregion

        /// <summary>
        /// Builds the commands and every derived property. DisplayPrice, DisplayPriceWithTax,
        /// DateTimeWithAmPmFormatted and ContactOrCompanyNameFormatted watch other derived
        /// properties, and each is registered after the derived properties it watches.
        /// </summary>
        protected override void RegisterObservables()
        {
            // Each command wraps Task.FromResult, so it completes at once with its value; the
            // lambdas capture this, so EstimateId is read at execution time.
            AcceptCommand = ReactiveCommand.CreateAsyncTask(async a => await Task.FromResult(EstimateId));
            DeleteCommand = ReactiveCommand.CreateAsyncTask(async a => await Task.FromResult(EstimateId));
            RejectCommand = ReactiveCommand.CreateAsyncTask(async a => await Task.FromResult(true));
            LockCommand = ReactiveCommand.CreateAsyncTask(async a => await Task.FromResult(Unit.Default));
            MoreCommand = ReactiveCommand.CreateAsyncTask(async a => await Task.FromResult(EstimateId));

            // Joins year, make and model with spaces, cutting the year to its last two characters
            // when it is longer than two: "2017", "Alpha", "Beta" gives "17 Alpha Beta". A null or
            // empty year leaves a leading space that TrimStart removes, giving "Alpha Beta"; a
            // missing model leaves a trailing space.
            this.WhenAnyValue(y => y.Year, ma => ma.Make, mo => mo.Model, (y, ma, mo) => string.Format("{0} {1} {2}", string.IsNullOrEmpty(y) || y.Length <= 2 ? y : y.Substring(y.Length - 2, 2), ma, mo).TrimStart(' '))
                        .ToProperty(this, vm => vm.VehicleDescriptionFormatted, out _vehicleDescriptionFormatted, string.Empty);
                        
            // Watches the same three values in another order but formats them the same way;
            // without TrimStart, an empty year yields " Alpha Beta".
            this.WhenAnyValue(ma => ma.Make, mo => mo.Model, y => y.Year, (ma, mo, y) => string.Format("{0} {1} {2}", string.IsNullOrEmpty(y) || y.Length <= 2 ? y : y.Substring(y.Length - 2, 2), ma, mo))
                        .ToProperty(this, vm => vm.Title, out _title, string.Empty);

            // A SupplementDisplay of zero or less shows "E" when locked and "P" when not; a
            // positive value shows "S" plus the number, so 2 gives "S2" whatever IsLocked is.
            this.WhenAnyValue(il => il.IsLocked, s => s.SupplementDisplay, (il, s) => s <= 0 ? (il ? "E" : "P") : string.Format("S{0}", s))
                        .ToProperty(this, vm => vm.StatusFormatted, out _statusFormatted, string.Empty);

            // The "tt" format gives the current culture's AM/PM designator for the local time; a
            // null date gives an empty string.
            this.WhenAnyValue(vm => vm.CreatedDate, (cd) => cd == null ? string.Empty : cd.Value.ToLocalTime().ToString("tt"))
                        .ToProperty(this, vm => vm.AmPmFormatted, out _amPmFormatted);

            // "h:mm" is the 12-hour clock without a leading zero, so 14:05 local time gives
            // "2:05".
            this.WhenAnyValue(vm => vm.CreatedDate, (cd) => cd == null ? string.Empty : cd.Value.ToLocalTime().ToString("h:mm"))
                        .ToProperty(this, vm => vm.DateTimeFormatted, out _dateTimeFormatted, string.Empty);

            // Joins the two parts with two spaces, as in "2:05  PM"; a null part becomes empty, so
            // a null CreatedDate leaves just the two spaces.
            this.WhenAnyValue(vm => vm.DateTimeFormatted, vm => vm.AmPmFormatted, (date, amPm) => string.Format("{0}  {1}", date ?? string.Empty, amPm ?? string.Empty))
                        .ToProperty(this, vm => vm.DateTimeWithAmPmFormatted, out _DateTimeWithAmPmFormatted, string.Empty);
                
            // Title-cases the text "last, first". When only one name is set, the other side of the
            // comma stays empty, as in ", First". When both are empty, the result is "--".
            this.WhenAnyValue(fn => fn.PrimaryContactFirstName, ln => ln.PrimaryContactLastName, (fn, ln) => !string.IsNullOrEmpty(fn) || !string.IsNullOrEmpty(ln) ? $"{ln}, {fn}".Transform(To.TitleCase) : "--")
                .ToProperty(this, vm => vm.PrimaryContactNameFormatted, out _primaryContactNameFormatted, string.Empty);

            // A non-empty company name on the primary contact replaces the contact name; otherwise
            // the contact name is used, and it is "--" when both name parts are empty.
            this.WhenAnyValue(x => x.PrimaryContact.CompanyName, x => x.PrimaryContactNameFormatted, (companyName, pcName) => !string.IsNullOrEmpty(companyName) ? companyName : pcName)
                .ToProperty(this, vm => vm.ContactOrCompanyNameFormatted, out _contactOrCompanyNameFormatted, string.Empty);

            // Joins project and site with "; ", then trims outer spaces and semicolons, so a
            // project of "north lot" alone gives "North Lot" rather than "North Lot;". When both
            // are blank or whitespace, the result is empty.
            this.WhenAnyValue(vm => vm.ProjectName, vm => vm.SiteName, (project, site) => !string.IsNullOrWhiteSpace(project) || !string.IsNullOrWhiteSpace(site) ? $"{project}; {site}".Trim(' ', ';').Transform(To.TitleCase) : string.Empty)
                .ToProperty(this, vm => vm.ProjectSiteFormatted, out _projectSiteFormatted);

            // WhenAny passes a change wrapper, so total.Value is the nullable price; a null price
            // formats to an empty string, and a value uses the current culture's currency format.
            this.WhenAny(vm => vm.TotalPrice, total => $"{total.Value:C}").ToProperty(this, vm => vm.TotalFormatted, out _totalFormatted, string.Empty);

            // With no value the result is an empty string, which lets DisplayPrice fall back to
            // the total.
            this.WhenAnyValue(vm => vm.PerVehiclePrice, pvp => pvp.HasValue ? $"{pvp.Value:C}" : string.Empty).ToProperty(this, vm => vm.PerVehiclePriceFormatted, out _perVehiclePriceFormatted, string.Empty);

            // The per-vehicle text wins whenever it is non-empty; with no per-vehicle price, the
            // total text is used.
            this.WhenAnyValue(vm => vm.PerVehiclePriceFormatted, vm => vm.TotalFormatted, (pvp, tpf) => !string.IsNullOrEmpty(pvp) ? pvp : tpf).ToProperty(this, vm => vm.DisplayPrice, out _displayPrice, string.Empty);

            // "C2" fixes two decimals in the current culture's currency format; a null total with
            // tax gives an empty string.
            this.WhenAnyValue(vm => vm.TotalPriceWithTax, tpwt => tpwt.HasValue ? tpwt.Value.ToString("C2") : string.Empty).ToProperty(this, vm => vm.TotalPriceWithTaxFormatted, out _totalPriceWithTaxFormatted);

            // Same preference as DisplayPrice, but it falls back to the taxed total.
            this.WhenAnyValue(vm => vm.PerVehiclePriceFormatted, vm => vm.TotalPriceWithTaxFormatted, (pvp, tpwt) => !string.IsNullOrEmpty(pvp) ? pvp : tpwt).ToProperty(this, vm => vm.DisplayPriceWithTax, out _displayPriceWithTax);

            // Empty or null text sets the price to 0. Text that fails to parse leaves
            // FullVehiclePrice as it was, so the last valid amount stays.
            this.WhenAnyValue(vm => vm.FullVehiclePriceField).Subscribe(amountField =>
            {
                if (string.IsNullOrEmpty(amountField))
                {
                    this.FullVehiclePrice = 0;

                    return;
                }

                double? testAmount;
                if (amountField.TryParseNullable<double>(out testAmount, double.TryParse))
                {
                    this.FullVehiclePrice = testAmount;
                }
            });
            // Writes the number back as text when it has a value, so clearing the text ends with
            // "0" in the field: empty text sets 0, and 0 is written back. The loop settles because
            // RaiseAndSetIfChanged ignores equal values. For example, "150.50" becomes 150.5, then
            // the text "150.5", which parses to the same 150.5.
            this.WhenAnyValue(vm => vm.FullVehiclePrice).Subscribe(amount =>
            {
                if (amount.HasValue)
                    this.FullVehiclePriceField = amount.Value.ToString();
            });

            // WhenAny passes change wrappers, hence the ".Value" before GetValueOrDefault. A null
            // RENTAREL total or full-vehicle price counts as 0. For example, 150 + 350 shows as 500 in
            // local currency. A sum of 0 or less shows "--".
            this.WhenAny(vm => vm.TotalPriceRentarel, vm => vm.FullVehiclePrice, (totalRENTARELPrice, fullVehiclePrice) =>
            {
                double total = totalRENTARELPrice.Value.GetValueOrDefault(0) + fullVehiclePrice.Value.GetValueOrDefault(0);
                return total > 0 ? $"{(total):C}" : "--";
            }).ToProperty(this, vm => vm.TotalPriceRentarelFormatted, out _totalPriceRentarelFormatted);

            // A null rate or a null hours value counts as 0: a rate of 30 with 2.5 paint hours
            // gives 75, and a missing rate gives 0.
            this.WhenAnyValue(vm => vm.PMRate, vm => vm.TotalPaintLaborHours, (pmRate, totalPaintLaborHours) => pmRate.GetValueOrDefault(0) * totalPaintLaborHours.GetValueOrDefault(0))
                .ToProperty(this, vm => vm.PaintSuppliesPrice, out _paintSuppliesPrice, 0d);
        }
    }
}
