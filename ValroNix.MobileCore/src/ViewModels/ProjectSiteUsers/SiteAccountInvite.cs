/*
 * Represents one selectable site row in an invite. Each row carries a manager flag, a single
 * commission and four vehicle-type technician rates, and each rate has its own percent-or-flat
 * flag. Every writable property notifies only on real change, and RegisterObservables turns each
 * of the four percent flags into a matching title string. ShowSingleCommission and
 * ShowCommissionsPerCarType are plain settable flags that nothing here sets from each other or
 * from the rates, so the caller keeps them consistent. ToggleCommand only emits this instance and
 * changes no property itself, including IsSelected.
 */
using System;
using System.Threading.Tasks;
using FluentValidation;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    public class SiteAccountInvite: EightBot.BigBang.ViewModel.ViewModelBase<SiteAccountInvite>
    {
        #region Public Properties

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.RaiseAndSetIfChanged(ref _isSelected, value); }
        }

        private int _siteId;
        public int SiteId
        {
            get { return _siteId; }
            set { this.RaiseAndSetIfChanged(ref _siteId, value); }
        }

        private string _siteName;
        public string SiteName
        {
            get { return _siteName; }
            set { this.RaiseAndSetIfChanged(ref _siteName, value); }
        }

        private bool _isSiteManager;
        public bool IsSiteManager
        {
            get { return _isSiteManager; }
            set { this.RaiseAndSetIfChanged(ref _isSiteManager, value); }
        }

        /// <summary>
        /// Nullable like the four rates, so a value that was never entered stays null rather than
        /// 0.
        /// </summary>
        private double? _commission;
        public double? Commission
        {
            get { return _commission; }
            set { this.RaiseAndSetIfChanged(ref _commission, value); }
        }
        
        private double? _techRateCar;
        public double? TechRateCar
        {
            get { return _techRateCar; }
            set { this.RaiseAndSetIfChanged(ref _techRateCar, value); }
        }

        /// <summary>
        /// Chooses how TechRateCar is labelled: true marks it a commission percentage and false a
        /// flat rate. Only the title changes; the number is stored as entered.
        /// </summary>
        private bool _isTechRateCarPercent;
        public bool IsTechRateCarPercent
        {
            get { return _isTechRateCarPercent; }
            set { this.RaiseAndSetIfChanged(ref _isTechRateCarPercent, value); }
        }

        /// <summary>
        /// Read-only and updated from IsTechRateCarPercent by the helper built in
        /// RegisterObservables, which must run first or this getter dereferences a null helper.
        /// </summary>
        public string TechRateCarTitle
        {
            get { return _techRateCarTitle.Value; }
        }


        private double? _techRateSuv;
        public double? TechRateSuv
        {
            get { return _techRateSuv; }
            set { this.RaiseAndSetIfChanged(ref _techRateSuv, value); }
        }

        private bool _isTechRateSuvPercent;
        public bool IsTechRateSuvPercent
        {
            get { return _isTechRateSuvPercent; }
            set { this.RaiseAndSetIfChanged(ref _isTechRateSuvPercent, value); }
        }

        public string TechRateSuvTitle
        {
            get { return _techRateSuvTitle.Value; }
        }

        private double? _techRateVan;
        public double? TechRateVan
        {
            get { return _techRateVan; }
            set { this.RaiseAndSetIfChanged(ref _techRateVan, value); }
        }

        private bool _isTechRateVanPercent;
        public bool IsTechRateVanPercent
        {
            get { return _isTechRateVanPercent; }
            set { this.RaiseAndSetIfChanged(ref _isTechRateVanPercent, value); }
        }

        public string TechRateVanTitle
        {
            get { return _techRateVanTitle.Value; }
        }

        private double? _techRateTruck;
        public double? TechRateTruck
        {
            get { return _techRateTruck; }
            set { this.RaiseAndSetIfChanged(ref _techRateTruck, value); }
        }

        private bool _isTechRateTruckPercent;
        public bool IsTechRateTruckPercent
        {
            get { return _isTechRateTruckPercent; }
            set { this.RaiseAndSetIfChanged(ref _isTechRateTruckPercent, value); }
        }

        public string TechRateTruckTitle
        {
            get { return _techRateTruckTitle.Value; }
        }

        private bool _showSingleCommission;
        public bool ShowSingleCommission
        {
            get { return _showSingleCommission; }
            set { this.RaiseAndSetIfChanged(ref _showSingleCommission, value); }
        }

        private bool _showCommissionsPerCarType;
        public bool ShowCommissionsPerCarType
        {
            get { return _showCommissionsPerCarType; }
            set { this.RaiseAndSetIfChanged(ref _showCommissionsPerCarType, value); }
        }

        #endregion Public Properties

        /// <summary>
        /// Returns an empty title; the row's site text is held in SiteName.
        /// </summary>
        public override string Title { get { return String.Empty; } }

        public override AbstractValidator<SiteAccountInvite> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<SiteAccountInvite> ToggleCommand { get; private set; }

        #region Methods

        protected override void RegisterObservables()
        {
            // Emits this instance on execute and does nothing else; IsSelected is not changed
            // here.
            this.ToggleCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(this));

            // WhenAnyValue emits the current flag on subscription, so the title is set at once:
            // the default false gives "Car (Flat rate)", and setting IsTechRateCarPercent to true
            // switches it to "Car (Commission %)". The string.Empty initial value only applies
            // before that first emission.
            this._techRateCarTitle = this.WhenAnyValue(vm => vm.IsTechRateCarPercent, (isPercent) => isPercent ? "Car (Commission %)" : "Car (Flat rate)")
                .ToProperty(this, vm => vm.TechRateCarTitle, string.Empty);

            // Same pattern for SUV, driven only by IsTechRateSuvPercent.
            this._techRateSuvTitle = this.WhenAnyValue(vm => vm.IsTechRateSuvPercent, (isPercent) => isPercent ? "SUV (Commission %)" : "SUV (Flat rate)")
                .ToProperty(this, vm => vm.TechRateSuvTitle, string.Empty);

            // Same pattern for Van, driven only by IsTechRateVanPercent.
            this._techRateVanTitle = this.WhenAnyValue(vm => vm.IsTechRateVanPercent, (isPercent) => isPercent ? "Van (Commission %)" : "Van (Flat rate)")
                .ToProperty(this, vm => vm.TechRateVanTitle, string.Empty);

            // Same pattern for Truck, driven only by IsTechRateTruckPercent.
            this._techRateTruckTitle = this.WhenAnyValue(vm => vm.IsTechRateTruckPercent, (isPercent) => isPercent ? "Truck (Commission %)" : "Truck (Flat rate)")
                .ToProperty(this, vm => vm.TechRateTruckTitle, string.Empty);
        }

        #endregion Methods

        #region Private Properties

        /// <summary>
        /// Null until RegisterObservables assigns it, and the four title getters dereference these
        /// helpers directly.
        /// </summary>
        private ObservableAsPropertyHelper<string> _techRateCarTitle;

        private ObservableAsPropertyHelper<string> _techRateSuvTitle;

        private ObservableAsPropertyHelper<string> _techRateVanTitle;

        private ObservableAsPropertyHelper<string> _techRateTruckTitle;

        #endregion Private Properties
    }
}
