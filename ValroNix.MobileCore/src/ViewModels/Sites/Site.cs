/*
 * Holds the editable settings of one site as a ReactiveUI view model: identity, location, vehicle
 * prices, per-role rates, retail percentages, fees and tax rates. Every property setter goes
 * through RaiseAndSetIfChanged, which stores the value and raises a change notice only when the
 * new value differs from the old one. ViewCommand and DeleteCommand are null until
 * RegisterObservables runs. Once created, each command just emits this Site instance, so whatever
 * subscribes to a command learns which site was chosen. Title reflects Name, and Validator hands
 * out one SiteValidator that belongs to this instance.
 */
using System.Reactive;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Validators.Sites;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Sites {
    /// <summary>
    /// Derives from ViewModelBase&lt;Site&gt; and plugs into it through its overrides of
    /// RegisterObservables, Title and Validator.
    /// </summary>
    public class Site : ViewModelBase<Site> {
        /// <summary>
        /// Backing field for SiteId; as an int it reads 0 until it is assigned, and this class
        /// never assigns it.
        /// </summary>
        private int _siteId;
        public int SiteId {
            get { return _siteId; }
            set { this.RaiseAndSetIfChanged(ref _siteId, value); }
        }

        /// <summary>
        /// Name is a plain string with no trimming or checks here; Title below returns it as it is,
        /// including null.
        /// </summary>
        private string _name;
        public string Name {
            get { return _name; }
            set { this.RaiseAndSetIfChanged(ref _name, value); }
        }

        private string _description;
        public string Description {
            get { return _description; }
            set { this.RaiseAndSetIfChanged(ref _description, value); }
        }

        /// <summary>
        /// IsSelected is raised like every other field, but nothing in this class reads or sets it.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value); }
        }

        /// <summary>
        /// IsRetail is an independent flag; this class does not tie it to the Retail* values
        /// further down.
        /// </summary>
        private bool _isRetail;
        public bool IsRetail {
            get { return _isRetail; }
            set { this.RaiseAndSetIfChanged(ref _isRetail, value); }
        }

        private string _address;
        public string Address {
            get { return _address; }
            set { this.RaiseAndSetIfChanged(ref _address, value); }
        }

        /// <summary>
        /// Latitude and Longitude are nullable, so null stands for no coordinate, and each can be
        /// null without the other. Setting null over null raises no notice.
        /// </summary>
        private double? _latitude;
        public double? Latitude {
            get { return _latitude; }
            set { this.RaiseAndSetIfChanged(ref _latitude, value); }
        }

        private double? _longitude;
        public double? Longitude {
            get { return _longitude; }
            set { this.RaiseAndSetIfChanged(ref _longitude, value); }
        }

        /// <summary>
        /// ProjectId is a plain int with no link to any project object in this class.
        /// </summary>
        private int _projectId;
        public int ProjectId {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        /// <summary>
        /// CurrentUserRole uses the ProjectSiteRoleType enum from ValroNix.Models; it starts at
        /// that enum's default value until it is assigned.
        /// </summary>
        private ProjectSiteRoleType _currentUserRole;
        public ProjectSiteRoleType CurrentUserRole {
            get { return _currentUserRole; }
            set { this.RaiseAndSetIfChanged(ref _currentUserRole, value); }
        }

        /// <summary>
        /// PaymentType holds a ValroNix.Models enum value; no other property here changes with it.
        /// </summary>
        private PaymentType _paymentType;
        public PaymentType PaymentType {
            get => _paymentType;
            set => this.RaiseAndSetIfChanged(ref _paymentType, value);
        }

        /// <summary>
        /// Gross vehicle prices are kept per vehicle class (car, SUV, truck, van) as nullable
        /// doubles. Null means the value is unset, which is not the same as a price of 0.
        /// </summary>
        private double? _grossVehiclePriceCar;
        public double? GrossVehiclePriceCar {
            get => _grossVehiclePriceCar;
            set => this.RaiseAndSetIfChanged(ref _grossVehiclePriceCar, value);
        }

        private double? _grossVehiclePriceSuv;
        public double? GrossVehiclePriceSuv {
            get => _grossVehiclePriceSuv;
            set => this.RaiseAndSetIfChanged(ref _grossVehiclePriceSuv, value);
        }

        private double? _grossVehiclePriceTruck;
        public double? GrossVehiclePriceTruck {
            get => _grossVehiclePriceTruck;
            set => this.RaiseAndSetIfChanged(ref _grossVehiclePriceTruck, value);
        }

        private double? _grossVehiclePriceVan;
        public double? GrossVehiclePriceVan {
            get => _grossVehiclePriceVan;
            set => this.RaiseAndSetIfChanged(ref _grossVehiclePriceVan, value);
        }

        /// <summary>
        /// Every Is...Percent flag is a separate bool with no rule here linking it to any rate or
        /// price. Switching a flag leaves the stored number unchanged, so setting the flag and the
        /// value is left to the caller.
        /// </summary>
        private bool _isCnpRatePercent;
        public bool IsCnpRatePercent {
            get { return _isCnpRatePercent; }
            set { this.RaiseAndSetIfChanged(ref _isCnpRatePercent, value); }
        }

        private double? _cnpRate;
        public double? CnpRate {
            get { return _cnpRate; }
            set { this.RaiseAndSetIfChanged(ref _cnpRate, value); }
        }

        /// <summary>
        /// The first gross-vehicle-price flag has no vehicle-class suffix, unlike the SUV, truck
        /// and van flags that follow; use the names as they stand.
        /// </summary>
        private bool _isGrossVehiclePricePercent;
        public bool IsGrossVehiclePricePercent {
            get { return _isGrossVehiclePricePercent; }
            set { this.RaiseAndSetIfChanged(ref _isGrossVehiclePricePercent, value); }
        }

        private bool _isGrossVehiclePriceSuvPercent;
        public bool IsGrossVehiclePriceSuvPercent {
            get { return _isGrossVehiclePriceSuvPercent; }
            set { this.RaiseAndSetIfChanged(ref _isGrossVehiclePriceSuvPercent, value); }
        }

        private bool _isGrossVehiclePriceTruckPercent;
        public bool IsGrossVehiclePriceTruckPercent {
            get { return _isGrossVehiclePriceTruckPercent; }
            set { this.RaiseAndSetIfChanged(ref _isGrossVehiclePriceTruckPercent, value); }
        }

        private bool _isGrossVehiclePriceVanPercent;
        public bool IsGrossVehiclePriceVanPercent {
            get { return _isGrossVehiclePriceVanPercent; }
            set { this.RaiseAndSetIfChanged(ref _isGrossVehiclePriceVanPercent, value); }
        }

        /// <summary>
        /// The Rentarel and Ri tech-rate flags each cover the same four vehicle classes as the
        /// prices.
        /// </summary>
        private bool _isRentarelTechRateCarPercent;
        public bool IsRentarelTechRateCarPercent {
            get { return _isRentarelTechRateCarPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRentarelTechRateCarPercent, value); }
        }

        private bool _isRentarelTechRateSuvPercent;
        public bool IsRentarelTechRateSuvPercent {
            get { return _isRentarelTechRateSuvPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRentarelTechRateSuvPercent, value); }
        }

        private bool _isRentarelTechRateTruckPercent;
        public bool IsRentarelTechRateTruckPercent {
            get { return _isRentarelTechRateTruckPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRentarelTechRateTruckPercent, value); }
        }

        private bool _isRentarelTechRateVanPercent;
        public bool IsRentarelTechRateVanPercent {
            get { return _isRentarelTechRateVanPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRentarelTechRateVanPercent, value); }
        }

        private bool _isRiTechRateCarPercent;
        public bool IsRiTechRateCarPercent {
            get { return _isRiTechRateCarPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRiTechRateCarPercent, value); }
        }

        private bool _isRiTechRateSuvPercent;
        public bool IsRiTechRateSuvPercent {
            get { return _isRiTechRateSuvPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRiTechRateSuvPercent, value); }
        }

        private bool _isRiTechRateTruckPercent;
        public bool IsRiTechRateTruckPercent {
            get { return _isRiTechRateTruckPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRiTechRateTruckPercent, value); }
        }

        private bool _isRiTechRateVanPercent;
        public bool IsRiTechRateVanPercent {
            get { return _isRiTechRateVanPercent; }
            set { this.RaiseAndSetIfChanged(ref _isRiTechRateVanPercent, value); }
        }

        /// <summary>
        /// The sales-rep and site-manager flags sit beside SalesRepRate and SiteManagerRate, but
        /// this class does not enforce that pairing.
        /// </summary>
        private bool _isSalesRepRatePercent;
        public bool IsSalesRepRatePercent {
            get { return _isSalesRepRatePercent; }
            set { this.RaiseAndSetIfChanged(ref _isSalesRepRatePercent, value); }
        }

        private bool _isSiteManagerRatePercent;
        public bool IsSiteManagerRatePercent {
            get { return _isSiteManagerRatePercent; }
            set { this.RaiseAndSetIfChanged(ref _isSiteManagerRatePercent, value); }
        }

        /// <summary>
        /// Labor and PM rates are nullable doubles; a value of 0 raises a notice when it replaces
        /// null, because 0 and null are different values.
        /// </summary>
        private double? _laborRateBody;
        public double? LaborRateBody {
            get => _laborRateBody;
            set => this.RaiseAndSetIfChanged(ref _laborRateBody, value);
        }

        private double? _laborRatePaint;
        public double? LaborRatePaint {
            get => _laborRatePaint;
            set => this.RaiseAndSetIfChanged(ref _laborRatePaint, value);
        }

        private double? _pmRate;
        public double? PMRate {
            get => _pmRate;
            set => this.RaiseAndSetIfChanged(ref _pmRate, value);
        }

        /// <summary>
        /// Rentarel tech rates per vehicle class. This class applies no range or sign limit to
        /// them; any limits would live in SiteValidator.
        /// </summary>
        private double? _rentarelTechRateCar;
        public double? RentarelTechRateCar {
            get => _rentarelTechRateCar;
            set => this.RaiseAndSetIfChanged(ref _rentarelTechRateCar, value);
        }

        private double? _rentarelTechRateSuv;
        public double? RentarelTechRateSuv {
            get => _rentarelTechRateSuv;
            set => this.RaiseAndSetIfChanged(ref _rentarelTechRateSuv, value);
        }

        private double? _rentarelTechRateTruck;
        public double? RentarelTechRateTruck {
            get => _rentarelTechRateTruck;
            set => this.RaiseAndSetIfChanged(ref _rentarelTechRateTruck, value);
        }

        private double? _rentarelTechRateVan;
        public double? RentarelTechRateVan {
            get => _rentarelTechRateVan;
            set => this.RaiseAndSetIfChanged(ref _rentarelTechRateVan, value);
        }

        /// <summary>
        /// FacilityAdminFee and FacilityAdminFeeThreshold are stored side by side, but nothing here
        /// compares the fee with the threshold or applies either one.
        /// </summary>
        private double? _facilityAdminFee;
        public double? FacilityAdminFee {
            get => _facilityAdminFee;
            set => this.RaiseAndSetIfChanged(ref _facilityAdminFee, value);
        }

        private double? _facilityAdminFeeThreshold;
        public double? FacilityAdminFeeThreshold {
            get => _facilityAdminFeeThreshold;
            set => this.RaiseAndSetIfChanged(ref _facilityAdminFeeThreshold, value);
        }

        /// <summary>
        /// The Retail* values are nullable doubles; their names say percent or flat rate, but
        /// nothing here scales or converts them.
        /// </summary>
        private double? _retailFacilityFeePercent;
        public double? RetailFacilityFeePercent {
            get => _retailFacilityFeePercent;
            set => this.RaiseAndSetIfChanged(ref _retailFacilityFeePercent, value);
        }

        private double? _retailRiTechFlatRate;
        public double? RetailRiTechFlatRate {
            get => _retailRiTechFlatRate;
            set => this.RaiseAndSetIfChanged(ref _retailRiTechFlatRate, value);
        }

        private double? _retailSiteManagerPercent;
        public double? RetailSiteManagerPercent {
            get => _retailSiteManagerPercent;
            set => this.RaiseAndSetIfChanged(ref _retailSiteManagerPercent, value);
        }

        private double? _retailCnpPercent;
        public double? RetailCnpPercent {
            get => _retailCnpPercent;
            set => this.RaiseAndSetIfChanged(ref _retailCnpPercent, value);
        }

        private double? _retailSalesRepPercent;
        public double? RetailSalesRepPercent {
            get => _retailSalesRepPercent;
            set => this.RaiseAndSetIfChanged(ref _retailSalesRepPercent, value);
        }

        /// <summary>
        /// Ri tech rates per vehicle class, set independently of the Rentarel rates above.
        /// </summary>
        private double? _riTechRateCar;
        public double? RiTechRateCar {
            get => _riTechRateCar;
            set => this.RaiseAndSetIfChanged(ref _riTechRateCar, value);
        }

        private double? _riTechRateSuv;
        public double? RiTechRateSuv {
            get => _riTechRateSuv;
            set => this.RaiseAndSetIfChanged(ref _riTechRateSuv, value);
        }

        private double? _riTechRateTruck;
        public double? RiTechRateTruck {
            get => _riTechRateTruck;
            set => this.RaiseAndSetIfChanged(ref _riTechRateTruck, value);
        }

        private double? _riTechRateVan;
        public double? RiTechRateVan {
            get => _riTechRateVan;
            set => this.RaiseAndSetIfChanged(ref _riTechRateVan, value);
        }

        private double? _salesRepRate;
        public double? SalesRepRate {
            get => _salesRepRate;
            set => this.RaiseAndSetIfChanged(ref _salesRepRate, value);
        }

        private double? _siteManagerRate;
        public double? SiteManagerRate {
            get => _siteManagerRate;
            set => this.RaiseAndSetIfChanged(ref _siteManagerRate, value);
        }

        /// <summary>
        /// The labor and parts tax rates are kept apart so that each can be set or left null on its
        /// own.
        /// </summary>
        private double? _taxRateLabor;
        public double? TaxRateLabor {
            get => _taxRateLabor;
            set => this.RaiseAndSetIfChanged(ref _taxRateLabor, value);
        }


        private double? _taxRateParts;
        public double? TaxRateParts {
            get => _taxRateParts;
            set => this.RaiseAndSetIfChanged(ref _taxRateParts, value);
        }

        /// <summary>
        /// Both commands use private setters, so only this class assigns them, and they stay null
        /// until RegisterObservables runs. Their result type is Site.
        /// </summary>
        public ReactiveCommand<Site> ViewCommand { get; private set;  }
        public ReactiveCommand<Site> DeleteCommand { get; private set;  }

        /// <summary>
        /// One validator per Site, created when the field is initialized; it is readonly, so
        /// Validator always returns the same object for this instance.
        /// </summary>
        readonly SiteValidator _validator = new SiteValidator();

        /// <summary>
        /// The constructor does no work; the commands are not created here but in
        /// RegisterObservables.
        /// </summary>
        public Site() {
        }

        protected override void RegisterObservables() {

            // Ignores the command parameter and returns this Site through an already-completed
            // Task, so each run emits this instance at once to any observer of the command's
            // results.
            ViewCommand = ReactiveCommand.CreateAsyncTask(async _ => {
                return await Task.FromResult(this);
            });

            // Works like ViewCommand: it only emits this Site and removes nothing itself, so any
            // deletion depends on code that observes this command.
            DeleteCommand = ReactiveCommand.CreateAsyncTask(async _ => {
                return await Task.FromResult(this);
            });
        }

        /// <summary>
        /// Title returns Name directly, so it is null whenever Name is null. The Name setter raises
        /// a notice only for Name, not for Title.
        /// </summary>
        public override string Title {
            get {
                return Name;
            }
        }

        /// <summary>
        /// Returns the instance's own SiteValidator; the validation rules are defined in that
        /// class, not here.
        /// </summary>
        public override AbstractValidator<Site> Validator {
            get {
                return _validator;
            }
        }
    }
}
