/*
 * Builds the commission screen for one estimate: it loads the estimate's items, parts, summary,
 * techs, site and the signed-in account, then shows and edits how each tech is paid. LoadAsync
 * fills the tech and item lists and then replaces Estimate. That replacement triggers the reactive
 * chains set up in RegisterObservables, which push estimate-level values onto every
 * CommissionTech: price base, discount, panel visibility, cash discount flag and price visibility.
 * UpdateCountsCommand recomputes operation counts, allotted percent and the over-allotment flag,
 * and the remaining-work displays are derived from those. SaveAsync writes the commission and
 * payment type first and then the techs, while UnassignTechs deletes every tech commission and
 * assignment on the estimate.
 */
using AutoMapper;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using System.Threading;
using System.Reactive;
using EightBot.BigBang.Extensions;
using FluentValidation;
using ValroNix.Models;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Helpers;
using ValroNix.MobileCore.Maps.ModelToViewModel.Commissions;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.ViewModels.Vehicles;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class CommissionList : ViewModelBase<CommissionList>
    {
        /// <summary>
        /// Picker labels for the commission type. The selected position is kept in
        /// CommissionTypeIndex, which is turned into a CommissionType by adding one.
        /// </summary>
        public readonly IList<string> OrganizeOptions = new List<string> {"By Estimate", "By Panel"};
        /// <summary>
        /// Picker labels for the payment type. The selected position is kept in PaymentTypeIndex,
        /// which is turned into a PaymentType by adding one.
        /// </summary>
        public readonly IList<string> PaymentOptions = new List<string> {"Gross", "Net"};

        /// <summary>
        /// Key for every repository call in load, save and unassign. It is set once by the
        /// constructor.
        /// </summary>
        private int _estimateId;
        /// <summary>
        /// Gets or sets the estimate identifier.
        /// </summary>
        /// <value>The estimate identifier.</value>
        public int EstimateId
        {
            get => _estimateId;
            set => this.RaiseAndSetIfChanged(ref _estimateId, value);
        }

        /// <summary>
        /// When this turns true, every percent-rate tech is given an equal share within its role
        /// group. Turning it false leaves the current shares as they are. LoadAsync sets it to true
        /// when the stored shares are already equal.
        /// </summary>
        private bool _isSplitEvenly;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is split evenly.
        /// </summary>
        /// <value><c>true</c> if this instance is split evenly; otherwise, <c>false</c>.</value>
        public bool IsSplitEvenly
        {
            get => _isSplitEvenly;
            set => this.RaiseAndSetIfChanged(ref _isSplitEvenly, value);
        }

        /// <summary>
        /// True only while the estimate has no SiteId, so the gross/net choice is offered only for
        /// estimates without a site.
        /// </summary>
        private ObservableAsPropertyHelper<bool> _displayGrossNet;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CommissionList"/> display payment type selection.
        /// </summary>
        /// <value><c>true</c> if display payment type selection; otherwise, <c>false</c>.</value>
        public bool DisplayPaymentTypeSelection => _displayGrossNet.Value;

        /// <summary>
        /// Computed from Estimate, Site and IsLoading. See the rules in RegisterObservables.
        /// </summary>
        private ObservableAsPropertyHelper<bool> _commissionTypeEnabled;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CommissionList"/> commission type enabled.
        /// </summary>
        /// <value><c>true</c> if commission type enabled; otherwise, <c>false</c>.</value>
        public bool CommissionTypeEnabled => _commissionTypeEnabled.Value;

        /// <summary>
        /// Kept in step with Estimate.CommissionType in both directions. It holds the enum value
        /// minus one, so it can be used directly as an OrganizeOptions position.
        /// </summary>
        private int _commissionTypeIndex;
        /// <summary>
        /// Gets or sets the index of the commission type.
        /// </summary>
        /// <value>The index of the commission type.</value>
        public int CommissionTypeIndex
        {
            get => _commissionTypeIndex;
            set => this.RaiseAndSetIfChanged(ref _commissionTypeIndex, value);
        }

        /// <summary>
        /// Kept in step with Estimate.PaymentType in both directions, using the same minus-one
        /// offset.
        /// </summary>
        private int _paymentTypeIndex;
        /// <summary>
        /// Gets or sets the index of the payment type.
        /// </summary>
        /// <value>The index of the payment type.</value>
        public int PaymentTypeIndex
        {
            get => _paymentTypeIndex;
            set => this.RaiseAndSetIfChanged(ref _paymentTypeIndex, value);
        }

        /// <summary>
        /// Set by LoadAsync when the signed-in account is the estimate's account. While it is
        /// false, every tech's price is hidden.
        /// </summary>
        private bool _isEstimateOwner = false;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is estimate owner.
        /// </summary>
        /// <value><c>true</c> if this instance is estimate owner; otherwise, <c>false</c>.</value>
        public bool IsEstimateOwner
        {
            get => _isEstimateOwner;
            set => this.RaiseAndSetIfChanged(ref _isEstimateOwner, value);
        }

        private ObservableAsPropertyHelper<bool> _isNotEstimateOwner;
        /// <summary>
        /// Gets a value indicating whether this instance is not estimate owner.
        /// </summary>
        /// <value><c>true</c> if this instance is not estimate owner; otherwise, <c>false</c>.</value>
        public bool IsNotEstimateOwner => _isNotEstimateOwner.Value;

        /// <summary>
        /// Estimate.TotalPrice with a null value read as 0.
        /// </summary>
        private ObservableAsPropertyHelper<double> _effectiveEstimateTotalPrice;
        /// <summary>
        /// Gets or sets the effective estimate total price.
        /// </summary>
        /// <value>The effective estimate total price.</value>
        public double EffectiveEstimateTotalPrice => _effectiveEstimateTotalPrice.Value;

        private ObservableAsPropertyHelper<string> _estimateTotalPriceFormatted;
        /// <summary>
        /// Gets or sets the estimate total price formatted.
        /// </summary>
        /// <value>The estimate total price formatted.</value>
        public string EstimateTotalPriceFormatted => _estimateTotalPriceFormatted.Value;

        private ObservableAsPropertyHelper<string> _estimateTotalPriceWithoutPartsFormatted;
        /// <summary>
        /// Gets or sets the estimate total price without parts formatted.
        /// </summary>
        /// <value>The estimate total price without parts formatted.</value>
        public string EstimateTotalPriceWithoutPartsFormatted => _estimateTotalPriceWithoutPartsFormatted.Value;

        private ObservableAsPropertyHelper<bool> _splitEvenlyEnabled;
        /// <summary>
        /// Gets a value indicating whether this <see cref="CommissionList"/> split evenly enabled.
        /// </summary>
        /// <value><c>true</c> if split evenly enabled; otherwise, <c>false</c>.</value>
        public bool SplitEvenlyEnabled => _splitEvenlyEnabled.Value;

        private ObservableAsPropertyHelper<int> _commissionTechCount;
        /// <summary>
        /// Gets or sets the commission tech count.
        /// </summary>
        /// <value>The commission tech count.</value>
        public int CommissionTechCount => _commissionTechCount.Value;

        private ObservableAsPropertyHelper<int> _estimateItemCount;
        /// <summary>
        /// Gets or sets the estimate item count.
        /// </summary>
        /// <value>The estimate item count.</value>
        public int EstimateItemCount => _estimateItemCount.Value;

        /// <summary>
        /// One minus the total allotted share. For example, 0.75 allotted gives 0.25. Because the
        /// allotted total adds up every tech in both role groups, a full installer group plus a
        /// full other group gives 2.0 allotted and -1.0 here.
        /// </summary>
        private ObservableAsPropertyHelper<double> _estimateCommissionPercentRemaining;
        /// <summary>
        /// Gets or sets the estimate commission percent remaining.
        /// </summary>
        /// <value>The estimate commission percent remaining.</value>
        public double EstimateCommissionPercentRemaining => _estimateCommissionPercentRemaining.Value;

        /// <summary>
        /// Operations in the estimate minus operations already assigned to techs. For example, 7
        /// operations with 5 assigned gives 2, and over-assignment makes it negative.
        /// </summary>
        private ObservableAsPropertyHelper<int> _estimateRepairOperationCountRemaining;
        /// <summary>
        /// Gets or sets the estimate repair operation count remaining.
        /// </summary>
        /// <value>The estimate repair operation count remaining.</value>
        public int EstimateRepairOperationCountRemaining => _estimateRepairOperationCountRemaining.Value;

        /// <summary>
        /// Written only by UpdateCountsCommand, from GetEstimateRepairOperationCount.
        /// </summary>
        private int _estimateRepairOperationCount;
        /// <summary>
        /// Gets or sets the estimate repair operation count.
        /// </summary>
        /// <value>The estimate repair operation count.</value>
        public int EstimateRepairOperationCount
        {
            get => _estimateRepairOperationCount;
            private set => this.RaiseAndSetIfChanged(ref _estimateRepairOperationCount, value);
        }

        /// <summary>
        /// Sum of every tech's WorkCompletedPercent, written only by UpdateCountsCommand.
        /// </summary>
        private double _estimateCommissionPercentAlotted;
        /// <summary>
        /// Gets or sets the estimate commission percent alotted.
        /// </summary>
        /// <value>The estimate commission percent alotted.</value>
        public double EstimateCommissionPercentAlotted
        {
            get => _estimateCommissionPercentAlotted;
            private set => this.RaiseAndSetIfChanged(ref _estimateCommissionPercentAlotted, value);
        }

        /// <summary>
        /// Number of operations held in all techs' TechAssignment collections, written only by
        /// UpdateCountsCommand.
        /// </summary>
        private int _estimateRepairOperationCountAlotted;
        /// <summary>
        /// Gets or sets the estimate repair operation count alotted.
        /// </summary>
        /// <value>The estimate repair operation count alotted.</value>
        public int EstimateRepairOperationCountAlotted
        {
            get => _estimateRepairOperationCountAlotted;
            private set => this.RaiseAndSetIfChanged(ref _estimateRepairOperationCountAlotted, value);
        }

        /// <summary>
        /// True when the percent-rate shares of either role group, repair installers or everyone
        /// else, add up to more than 1.0. Each group is allowed up to 100% on its own.
        /// </summary>
        private bool _estimateCommissionPercentAlottedExceeds;
        /// <summary>
        /// Gets or sets the estimate commission percent alotted exceeds.
        /// </summary>
        /// <value>The estimate commission percent alotted exceeds.</value>
        public bool EstimateCommissionPercentAlottedExceeds
        {
            get => _estimateCommissionPercentAlottedExceeds;
            private set => this.RaiseAndSetIfChanged(ref _estimateCommissionPercentAlottedExceeds, value);
        }

        private ObservableAsPropertyHelper<string> _estimateCommissionPercentAlottedExceedsMessage;
        /// <summary>
        /// Gets or sets the estimate commission percent alotted exceeds message.
        /// </summary>
        /// <value>The estimate commission percent alotted exceeds message.</value>
        public string EstimateCommissionPercentAlottedExceedsMessage => _estimateCommissionPercentAlottedExceedsMessage.Value;

        private ObservableAsPropertyHelper<string> _estimateCommissionPercentRemainingFormatted;
        /// <summary>
        /// Gets or sets the estimate commission percent remaining formatted.
        /// </summary>
        /// <value>The estimate commission percent remaining formatted.</value>
        public string EstimateCommissionPercentRemainingFormatted => _estimateCommissionPercentRemainingFormatted.Value;

        private ObservableAsPropertyHelper<string> _estimateRepairOperationCountRemainingFormatted;
        /// <summary>
        /// Gets or sets the estimate repair operation count remaining formatted.
        /// </summary>
        /// <value>The estimate repair operation count remaining formatted.</value>
        public string EstimateRepairOperationCountRemainingFormatted => _estimateRepairOperationCountRemainingFormatted.Value;

        /// <summary>
        /// In Estimate commission mode this shows the over-allotment message, which is empty while
        /// nothing exceeds. In any other mode it shows the operations-remaining text.
        /// </summary>
        private ObservableAsPropertyHelper<string> _displayRemaining;
        /// <summary>
        /// Gets or sets the display remaining.
        /// </summary>
        /// <value>The display remaining.</value>
        public string DisplayRemaining => _displayRemaining.Value;

        /// <summary>
        /// Depends only on the commission type and the exceeds flag. It is true in any non-Estimate
        /// mode, and in Estimate mode only while neither role group is over 100%.
        /// </summary>
        private ObservableAsPropertyHelper<bool> _remainingIsZero;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CommissionList"/> remaining is zero.
        /// </summary>
        /// <value><c>true</c> if remaining is zero; otherwise, <c>false</c>.</value>
        public bool RemainingIsZero => _remainingIsZero.Value;

        /// <summary>
        /// LoadAsync replaces this object wholesale, and many chains observe paths such as
        /// Estimate.CommissionType, so the replacement re-drives them. Initialize writes the
        /// backing field directly, so that blank instance raises no change notification.
        /// </summary>
        private Estimate _estimate;
        /// <summary>
        /// Gets or sets the estimate.
        /// </summary>
        /// <value>The estimate.</value>
        public Estimate Estimate
        {
            get => _estimate;
            set => this.RaiseAndSetIfChanged(ref _estimate, value);
        }

        /// <summary>
        /// Loaded only when the estimate has a SiteId. CommissionTypeEnabled reads it to check
        /// whether the site is retail.
        /// </summary>
        private Site _site;
        /// <summary>
        /// Gets or sets the site.
        /// </summary>
        /// <value>The site.</value>
        public Site Site
        {
            get => _site;
            set => this.RaiseAndSetIfChanged(ref _site, value);
        }

        /// <summary>
        /// The signed-in account. Each time it changes, every tech's HideCommissionPercent is
        /// recomputed.
        /// </summary>
        private int _currentAccountId;
        /// <summary>
        /// Gets or sets the current account identifier.
        /// </summary>
        /// <value>The current account identifier.</value>
        public int CurrentAccountId
        {
            get => _currentAccountId;
            set => this.RaiseAndSetIfChanged(ref _currentAccountId, value);
        }

        /// <summary>
        /// Gets the commission techs.
        /// </summary>
        /// <value>The commission techs.</value>
        public ReactiveList<CommissionTech> CommissionTechs { get; private set; }

        /// <summary>
        /// Gets the estimate items.
        /// </summary>
        /// <value>The estimate items.</value>
        public ReactiveList<EstimateItem> EstimateItems { get; private set; }


        /// <summary>
        /// True when any tech has the installer role, whatever its rate type. The price-base
        /// subscription reads it at the moment it runs.
        /// </summary>
        private bool RiTechSelected => CommissionTechs.Any(o => o.Role == ProjectSiteRoleType.RepairInstaller);

        /// <summary>
        /// Divisor for an installer's balanced share. It counts only installers paid by percent.
        /// </summary>
        private int RiTechWithPercentRateCount => CommissionTechs.Where(o => o.Role == ProjectSiteRoleType.RepairInstaller && o.IsTechRatePercent).Count();

        /// <summary>
        /// Divisor for a balanced share among the techs that are not installers and are paid by
        /// percent.
        /// </summary>
        private int OtherTechWithPercentRateCount => CommissionTechs.Where(o => o.Role != ProjectSiteRoleType.RepairInstaller && o.IsTechRatePercent).Count();

        public override string Title => "Tech Commissions";

        public override AbstractValidator<CommissionList> Validator => null;

        /// <summary>
        /// Labor total that percent-rate installers are paid on when there is no full-vehicle
        /// price. LoadAsync sets it from the items' RI totals plus the labor on REPL parts.
        /// </summary>
        protected double _replAndRiBodyLaborTotalPrice;
        /// <summary>
        /// Gets or sets the replacement and ri body labor total price.
        /// </summary>
        /// <value>The replacement and ri body labor total price.</value>
        public double ReplAndRiBodyLaborTotalPrice
        {
            get => _replAndRiBodyLaborTotalPrice;
            private set => this.RaiseAndSetIfChanged(ref _replAndRiBodyLaborTotalPrice, value);
        }

        /// <summary>
        /// Gets the load command.
        /// </summary>
        /// <value>The load command.</value>
        public ReactiveCommand<bool> LoadCommand { get; private set; }
        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>The save command.</value>
        public ReactiveCommand<bool> SaveCommand { get; private set; }
        /// <summary>
        /// Gets the try unassign techs command.
        /// </summary>
        /// <value>The try unassign techs command.</value>
        public ReactiveCommand<Unit> TryUnassignTechsCommand { get; private set; }
        /// <summary>
        /// Gets the unassign techs command.
        /// </summary>
        /// <value>The unassign techs command.</value>
        public ReactiveCommand<bool> UnassignTechsCommand { get; private set; }
        /// <summary>
        /// Gets the navigate back to tech estimate list command.
        /// </summary>
        /// <value>The navigate back to tech estimate list command.</value>
        public ReactiveCommand<Unit> NavigateBackToTechEstimateListCommand { get; private set; }
        /// <summary>
        /// Gets the navigate back command.
        /// </summary>
        /// <value>The navigate back command.</value>
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        /// <summary>
        /// Gets the navigate to edit commission command.
        /// </summary>
        /// <value>The navigate to edit commission command.</value>
        public ReactiveCommand<Unit> NavigateToEditCommissionCommand { get; private set; }
        /// <summary>
        /// Gets the view commission panel command.
        /// </summary>
        /// <value>The view commission panel command.</value>
        public ReactiveCommand<CommissionTech> ViewCommissionPanelCommand { get; private set; }
        /// <summary>
        /// Gets the view commission estimate command.
        /// </summary>
        /// <value>The view commission estimate command.</value>
        public ReactiveCommand<CommissionTech> ViewCommissionEstimateCommand { get; private set; }
        /// <summary>
        /// Gets the update counts command.
        /// </summary>
        /// <value>The update counts command.</value>
        public ReactiveCommand<Unit> UpdateCountsCommand { get; private set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ValroNix.MobileCore.ViewModels.Commissions.CommissionList"/> class.
        /// </summary>
        /// <param name="estimateId">Estimate identifier.</param>
        public CommissionList(int estimateId)
        {
            // Stored through the notifying setter before any command runs, so that LoadAsync and
            // SaveAsync can use it.
            EstimateId = estimateId;
        }

        #region Overrides of ViewModelBase
        /// <summary>
        /// The subscriptions in RegisterObservables call ForEach on CommissionTechs as soon as they
        /// receive their first value, so the lists and the placeholder estimate need to exist by
        /// then.
        /// </summary>
        protected override void Initialize()
        {
            _estimate = new Estimate();
            CommissionTechs = new ReactiveList<CommissionTech>();
            EstimateItems = new ReactiveList<EstimateItem>();
            _isEstimateOwner = false;
        }

        protected override void RegisterObservables()
        {
            // Has no execution condition, so it can start while another load or save is still
            // running.
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
            // Enabled only while IsLoading is false, so it cannot run during a load or during
            // another save.
            SaveCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(x => x.IsLoading).Select(x => !x), async _ => await SaveAsync());
            // Completes with a Unit and does no other work here. Any effect comes from whoever
            // subscribes to it.
            TryUnassignTechsCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(new Unit()));
            // Enabled only while nothing is loading. It runs the repository delete through
            // UnassignTechs.
            UnassignTechsCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(x => x.IsLoading).Select(x => !x), async _ => await UnassignTechs());
            // Casts the parameter to CommissionTech and emits it. UpdateCommissionTechs forwards
            // each tech's own command into this one, and the panel command below works the same
            // way.
            ViewCommissionEstimateCommand = ReactiveCommand.CreateAsyncTask(user => Task.FromResult((CommissionTech)user));
            ViewCommissionPanelCommand = ReactiveCommand.CreateAsyncTask(user => Task.FromResult((CommissionTech)user));
            // The two navigation commands only emit a Unit. UnassignTechs executes
            // NavigateBackCommand, and SaveAsync executes NavigateBackToTechEstimateListCommand.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(new Unit()));
            NavigateBackToTechEstimateListCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(new Unit()));

            // Runs synchronously inside a completed task. The order matters because the exceeds
            // flag must be current before the alerts are set.
            UpdateCountsCommand = ReactiveCommand.CreateAsyncTask(
                _ =>
                {
                    EstimateRepairOperationCount = GetEstimateRepairOperationCount();
                    EstimateCommissionPercentAlotted = GetAlottedEstimateCommissionPercent();
                    EstimateRepairOperationCountAlotted = GetAlottedEstimateRepairOperationCount();
                    // Setting this flag also triggers the alert subscription further down, but
                    // only when its value changes. The direct SetAlertPercent call below refreshes
                    // the alerts even when the flag stays the same.
                    EstimateCommissionPercentAlottedExceeds = CheckAssignmentExceeds();
                    if (Estimate != null)
                    {
                        SetAlertPercent(Estimate.CommissionType, EstimateCommissionPercentAlottedExceeds);
                    }

                    return Task.FromResult(new Unit());
                });

            //Calculated Properties
            _isNotEstimateOwner = this.WhenAnyValue(vm => vm.IsEstimateOwner, owner => !owner)
                .ToProperty(this, vm => vm.IsNotEstimateOwner);

            // Follows the list's CountChanged stream, so it updates as techs are added or removed.
            _commissionTechCount = this.WhenAnyObservable(vm => vm.CommissionTechs.CountChanged)
                .ToProperty(this, vm => vm.CommissionTechCount);

            _estimateItemCount = this.WhenAnyObservable(vm => vm.EstimateItems.CountChanged)
                .ToProperty(this, vm => vm.EstimateItemCount);

            // Recomputed every time UpdateCountsCommand writes a new allotted total.
            _estimateCommissionPercentRemaining = this
                .WhenAnyValue(vm => vm.EstimateCommissionPercentAlotted,
                    alottedPercent => 1 - alottedPercent)
                .ToProperty(this, vm => vm.EstimateCommissionPercentRemaining);

            _estimateRepairOperationCountRemaining = this
                .WhenAnyValue(
                    vm => vm.EstimateRepairOperationCount,
                    vm => vm.EstimateRepairOperationCountAlotted,
                    (count, alottedCount) => count - alottedCount)
                .ToProperty(this, vm => vm.EstimateRepairOperationCountRemaining);

            // Runs on every change along the Estimate.TotalPrice path, including when Estimate is
            // replaced.
            _effectiveEstimateTotalPrice = this
                .WhenAnyValue(vm => vm.Estimate.TotalPrice)
                .Select(tp => tp.GetValueOrDefault(0))
                .ToProperty(this, vm => vm.EffectiveEstimateTotalPrice);

            // Chooses which price each tech's commission is calculated on. It re-runs when any of
            // the six inputs changes, and it applies only to the techs in the list at that moment.
            this
                .WhenAnyValue(
                    vm => vm.Estimate.TotalPrice,
                    vm => vm.Estimate.TotalPriceParts,
                    vm => vm.Estimate.TotalPriceRentarel,
                    vm => vm.Estimate.FullVehiclePrice,
                    vm => vm.Estimate.PaintSuppliesPrice,
                    vm => vm.ReplAndRiBodyLaborTotalPrice)
                .Subscribe(
                    args =>
                    {
                        var estimateTotalPrice = args.Item1;
                        var totalPriceParts = args.Item2;
                        var totalPriceRentarel = args.Item3;
                        // A null or zero full-vehicle price counts as no full-vehicle price.
                        var hasFullVehiclePrice = args.Item4 != null && args.Item4.Value > 0;
                        var paintSuppliesPrice = args.Item5;
                        var replAndRiBodyLaborTotalPrice = args.Item6;

                        // Base price for ordinary techs: total minus parts minus paint supplies.
                        // For example, 1000 − 200 − 50 gives 750.
                        var priceAll = (estimateTotalPrice.GetValueOrDefault(0) - totalPriceParts.GetValueOrDefault(0)) -
                                       paintSuppliesPrice;
                        var priceRentarel = totalPriceRentarel.GetValueOrDefault(0);

                        // Each tech receives exactly one of the three bases. The first matching
                        // case wins.
                        CommissionTechs.ForEach(x =>
                        {
                            // Without a full-vehicle price, non-installer techs are paid on the
                            // RENTAREL total alone once any repair installer is on the estimate.
                            // Installer work is then priced separately.
                            if (!hasFullVehiclePrice && x.Role != ProjectSiteRoleType.RepairInstaller &&
                                RiTechSelected)
                            {
                                x.EstimateTotalPrice = priceRentarel;
                                return;
                            }

                            // An installer paid by percent, with no full-vehicle price, is paid on
                            // the REPL plus RI labor total. An installer paid a fixed rate falls
                            // through to priceAll.
                            if (!hasFullVehiclePrice && x.Role == ProjectSiteRoleType.RepairInstaller &&
                                x.IsTechRatePercent)
                            {
                                x.EstimateTotalPrice = replAndRiBodyLaborTotalPrice;
                                return;
                            }

                            // Every tech reaches this case when a full-vehicle price exists.
                            // Without one, it covers non-installers when no installer is on the
                            // list, and installers with a non-percent rate.
                            x.EstimateTotalPrice = priceAll;
                        });
                    });

            // Pushes the primary contact's discount to every tech, reading a null discount as 0.0.
            this
                .WhenAnyValue(vm => vm.Estimate.PrimaryContact.Discount, discount => discount.GetValueOrDefault(0.0))
                .Subscribe(discount => { CommissionTechs.ForEach(x => x.EstimatePrimaryContactDiscount = discount); });

            // Uses the "C" currency format of the current culture.
            _estimateTotalPriceFormatted = this
                .WhenAnyValue(vm => vm.EffectiveEstimateTotalPrice, price => $"Total Price: {price.ToString("C")}")
                .ToProperty(this, vm => vm.EstimateTotalPriceFormatted);

            // Shows (total − parts) × (1 − discount), where the discount applies only to Cash
            // payments. For example, 1000 and 200 with a 0.1 cash discount gives 720.00. If
            // TotalPrice is null, the lifted arithmetic gives null and the text ends right after
            // "Total Price: ".
            _estimateTotalPriceWithoutPartsFormatted = this
                .WhenAnyValue(
                    vm => vm.Estimate.TotalPrice, 
                    vm => vm.Estimate.TotalPriceParts, 
                    vm => vm.Estimate.PaymentType, 
                    vm => vm.Estimate.PrimaryContact.Discount,
                    (etp, etpp, ept, epcd) => 
                        $@"Total Price: {(etp - etpp.GetValueOrDefault(0)) * (1 - (ept == PaymentType.Cash ? epcd.GetValueOrDefault(0) : 0)):C2}")
                .ToProperty(this, vm => vm.EstimateTotalPriceWithoutPartsFormatted);

            // Turns the enum into a picker index, the reverse of the index binding below, so a
            // round trip writes back the same value. Panel columns are shown only in Panel mode.
            this
                .WhenAnyValue(vm => vm.Estimate.CommissionType)
                .Subscribe(type =>
                {
                    CommissionTypeIndex = (int) type - 1;
                    var hidePanels = type != CommissionType.Panel;
                    CommissionTechs.ForEach(x => x.HidePanels = hidePanels);
                });
            
            // Same minus-one mapping for the payment type. Only Cash turns on the discount flag
            // for each tech.
            this
                .WhenAnyValue(vm => vm.Estimate.PaymentType)
                .Subscribe(type =>
                {
                    PaymentTypeIndex = (int) type - 1;
                    var applyDiscount = type == PaymentType.Cash;
                    CommissionTechs.ForEach(x => x.ApplyDiscount = applyDiscount);
                });

            // The result depends only on whether SiteId is present.
            _displayGrossNet = this
                .WhenAnyValue(vm => vm.Estimate.SiteId, siteId => !siteId.HasValue)
                .ToProperty(this, vm => vm.DisplayPaymentTypeSelection, scheduler: null);

            // Editing is off while loading or when there is no estimate. It is on when the
            // estimate has no site, and otherwise only once the site has loaded and is retail.
            _commissionTypeEnabled = this.WhenAnyValue(
                    vm => vm.Estimate,
                    vm => vm.Site,
                    vm => vm.IsLoading,
                    (estimate, site, isLoading) =>
                    {
                        if (isLoading || estimate == null) return false;

                        if (!estimate.SiteId.HasValue) return true;
                        if (site == null) return false;
                        if (!site.IsRetail) return false;

                        return true;
                    })
                .ToProperty(this, vm => vm.CommissionTypeEnabled, scheduler: null);

            // Non-owners never see prices. Each tech's HidePrice is the inverse of ownership.
            this
               .WhenAnyValue(vm => vm.IsEstimateOwner)
               .Subscribe(isOwner => CommissionTechs.ForEach(x => x.HidePrice = !isOwner));

            // A tech's percent is visible only to that tech or to the estimate's account. For
            // example, with viewer 7, tech 9 and estimate account 7 the percent stays visible.
            this.WhenAnyValue(vm => vm.CurrentAccountId)
                .Subscribe(id => CommissionTechs.ForEach(x => x.HideCommissionPercent = (id != x.AccountId) && id != Estimate.AccountId));

            //View Model Data Binding
            this
                .WhenAnyValue(vm => vm.CommissionTypeIndex)
                .Subscribe(index => Estimate.CommissionType = (CommissionType)index + 1);

            // Like the commission type binding just above, a picker position becomes the enum by
            // adding one and is written straight onto the current Estimate.
            this
                .WhenAnyValue(vm => vm.PaymentTypeIndex)
                .Subscribe(index => Estimate.PaymentType = (PaymentType)index + 1);

            // Even splitting is offered only in Estimate commission mode.
            _splitEvenlyEnabled = this.WhenAnyValue(
                vm => vm.Estimate.CommissionType, type => type == CommissionType.Estimate)
                .ToProperty(this, vm => vm.SplitEvenlyEnabled);

            // The operations-remaining input is observed but does not affect the result.
            _remainingIsZero = this.WhenAnyValue(
                vm => vm.Estimate.CommissionType, 
                vm => vm.EstimateCommissionPercentAlottedExceeds, 
                vm => vm.EstimateRepairOperationCountRemaining,
                (type, exceeds, erocr) => type == CommissionType.Estimate 
                  ? !exceeds
                  : true)
                .ToProperty(this, vm => vm.RemainingIsZero);

            // Refreshes the per-tech alert flags whenever the mode or the exceeds state changes.
            this.WhenAnyValue(vm => vm.Estimate.CommissionType, vm => vm.EstimateCommissionPercentAlottedExceeds)
                .Subscribe(args =>
                {
                    SetAlertPercent(args.Item1, args.Item2);
                });

            // Acts only when the flag becomes true. For example, three installers paid by percent
            // each get Math.Round(1/3, 4) = 0.3333, for a total of 0.9999. The counts are then
            // recomputed.
            this.WhenAnyValue(vm => vm.IsSplitEvenly)
                .Subscribe(_ =>
                {
                    if (IsSplitEvenly)
                    {
                        CommissionTechs.Where(o => o.IsTechRatePercent)
                            .ForEach(x => x.WorkCompletedPercent = GetBalancedWorkPercentForRole(x.Role));
                        UpdateCountsCommand.Execute(null);
                    }
                });

            // The text is empty when nothing exceeds, so DisplayRemaining shows nothing in
            // Estimate mode while the shares fit.
            _estimateCommissionPercentAlottedExceedsMessage = this.WhenAnyValue(vm => vm.EstimateCommissionPercentAlottedExceeds)
                .Select(exceeds => exceeds ? "Assignment exceeds 100%" : string.Empty)
                .ToProperty(this, vm => vm.EstimateCommissionPercentAlottedExceedsMessage);

            // The "P0" format multiplies by 100 with no decimals, so 0.25 is shown as 25% in the
            // culture's style.
            _estimateCommissionPercentRemainingFormatted = this.WhenAnyValue(vm => vm.EstimateCommissionPercentRemaining)
                .Select(ecpr => $"Work Remaining\n{ecpr:P0}")
                .ToProperty(this, vm => vm.EstimateCommissionPercentRemainingFormatted);

            // Plain integer text on a second line. It can be negative when more operations are
            // assigned than exist.
            _estimateRepairOperationCountRemainingFormatted = this.WhenAnyValue(vm => vm.EstimateRepairOperationCountRemaining)
                .Select(erocr => $"Operations Remaining\n{erocr}")
                .ToProperty(this, vm => vm.EstimateRepairOperationCountRemainingFormatted);

            // Chooses what to show under the tech list based on the commission mode.
            _displayRemaining = this.WhenAnyValue(vm => vm.Estimate.CommissionType,
                    vm => vm.EstimateCommissionPercentAlottedExceedsMessage,
                    vm => vm.EstimateRepairOperationCountRemainingFormatted,
                    (ect, ecpaf, erocrf) => ect == CommissionType.Estimate ? ecpaf : erocrf)
                .ToProperty(this, vm => vm.DisplayRemaining);
        }

        #endregion



        /// <summary>
        /// Alerts are computed only in Estimate mode or when a group exceeds. Each percent-rate
        /// tech is flagged when its own role group totals more than 1.0. Techs on a fixed rate are
        /// never changed.
        /// </summary>
        private void SetAlertPercent(CommissionType commissionType, bool percentExceeds)
        {
            if (commissionType == CommissionType.Estimate || percentExceeds)
            {
                var riAlert = CommissionTechs.Where(o => o.IsTechRatePercent && o.Role == ProjectSiteRoleType.RepairInstaller).Sum(o => o.WorkCompletedPercent) > 1.0;
                var otherAlert = CommissionTechs.Where(o => o.IsTechRatePercent && o.Role != ProjectSiteRoleType.RepairInstaller).Sum(o => o.WorkCompletedPercent) > 1.0;
                CommissionTechs.Where(o => o.IsTechRatePercent).ForEach(x => x.AlertPercent = x.Role == ProjectSiteRoleType.RepairInstaller ? riAlert : otherAlert);
            }
            else
            {
                CommissionTechs.Where(o => o.IsTechRatePercent).ForEach(x => x.AlertPercent = false);
            }
        }

        /// <summary>
        /// A null role counts as non-installer. It is called only for percent-rate techs of the
        /// matching group, so the divisor is at least one.
        /// </summary>
        private double GetBalancedWorkPercentForRole(ProjectSiteRoleType? role)
        {
            return role == ProjectSiteRoleType.RepairInstaller
                ? Math.Round(1.0 / RiTechWithPercentRateCount, 4)
                : Math.Round(1.0 / OtherTechWithPercentRateCount, 4);
        }

        /// <summary>
        /// IsLoading disables save, unassign and commission type editing until the finally block
        /// clears it, even when an early return false leaves the lists partly updated.
        /// </summary>
        private async Task<bool> LoadAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            try
            {
                IsLoading = true;
                var items = await ValroNixRepository.Current.LoadEstimateItemsAsync(EstimateId, cancellationToken);
                var estimateItems = items?.ToList();
                // A null result from the repository ends the load with false before anything is
                // changed.
                if (estimateItems == null) return false;

                // RI parts are fetched one item at a time, each awaited before the next. Any RI
                // object the item already had is replaced.
                foreach (var ei in estimateItems)
                {
                    if (ei.RepairOperationRIId.HasValue)
                    {
                        ei.RepairOperationRI = new RI();
                        ei.RepairOperationRI.Parts.AddRange(
                            await ValroNixRepository.Current.LoadRIItemsAsync(EstimateId, ei.Id,
                                new int?(ei.RepairOperationRIId.Value), CancellationToken));
                    }
                }

                // REPL parts load in a second pass that follows the same pattern.
                foreach (var ei in estimateItems)
                {
                    if (ei.RepairOperationREPLId.HasValue)
                    {
                        ei.RepairOperationREPL = new REPL();
                        ei.RepairOperationREPL.Parts.AddRange(
                            await ValroNixRepository.Current.LoadREPLItemsAsync(EstimateId, ei.Id,
                                new int?(ei.RepairOperationREPLId.Value), CancellationToken));
                    }
                }

                // Example: RI totals of 100 and 50, plus REPL parts with labor of 30 and 20, give
                // 200.
                var riData = estimateItems.Sum(i => i.RepairOperationRITotalPrice.GetValueOrDefault(0));
                var replData = estimateItems.Where(i => i.RepairOperationREPL != null).Sum(i => i.RepairOperationREPL.Parts
                        .Sum(j => j.TotalPriceLabor.GetValueOrDefault(0)));

                // Set before Estimate is replaced, so the price subscription sees the labor total
                // when the new estimate arrives.
                ReplAndRiBodyLaborTotalPrice = riData + replData;

                var estimate = await ValroNixRepository.Current.GetEstimateSummaryInformationAsync(EstimateId,
                    cancellationToken);
                if (estimate == null) return false;

                // The repository builds the techs from the estimate summary and the items loaded
                // above.
                var techs = await
                    ValroNixRepository.Current.LoadCommissionTechs(estimate, estimateItems.ToList(), cancellationToken);

                // Values kept in TechAccountList for an account override the rate, rate type and
                // role loaded from the server. The first match by AccountId is used.
                foreach (var tech in techs)
                {
                    var commissionTech =
                        TechAccountList.ExistingTechCommissions.FirstOrDefault(o => o.AccountId == tech.AccountId);

                    if (commissionTech != null)
                    {
                        tech.TechRate = commissionTech.TechRate;
                        tech.IsTechRatePercent = commissionTech.IsTechRatePercent;
                        tech.Role = commissionTech.Role;
                    }
                }

                // Techs added in TechAccountList are appended after the stored ones, so they show
                // up before saving.
                foreach (var techCommissionInformation in TechAccountList.NewTechCommissions)
                    techs.Add(techCommissionInformation);

                // Must come before Estimate is replaced, so the estimate-driven subscriptions push
                // their values onto these new tech objects.
                UpdateCommissionTechs(techs);

                Estimate = new EstimateSummaryModelToEstimate().Map(estimate);

                // When the estimate has no SiteId, Site keeps whatever value it had before.
                if (Estimate.SiteId.HasValue)
                {
                    var site = await ValroNixRepository.Current.LoadSiteAsync(Estimate.SiteId.Value, cancellationToken);
                    Site = site;
                }

                // Suppression turns the clear and re-add into one change notification instead of
                // one per item.
                using (EstimateItems.SuppressChangeNotifications())
                {
                    EstimateItems.Clear();
                    EstimateItems.AddRange(estimateItems);
                }

                var loggedInUser = await ValroNixRepository.Current.GetCurrentAccountAsync();
                // A missing account ends the load with false after Estimate and the techs have
                // already been replaced.
                if (loggedInUser == null) return false;

                CurrentAccountId = loggedInUser.Id;
                IsEstimateOwner = loggedInUser.Id == Estimate.AccountId;

                // Marks the split as even when every percent-rate share in each role group matches
                // within 0.0001. Example: two installers at 0.4 each are equal, so the flag turns
                // on and the split-evenly subscription rewrites both to 0.5.
                if (CommissionTechs.Where(o => o.IsTechRatePercent && o.Role == ProjectSiteRoleType.RepairInstaller)
                    .AreAllEqual(x => x.WorkCompletedPercent, new DoubleEqualityComparer(0.0001)))
                {
                    if (CommissionTechs.Where(o => o.IsTechRatePercent && o.Role != ProjectSiteRoleType.RepairInstaller)
                        .AreAllEqual(x => x.WorkCompletedPercent, new DoubleEqualityComparer(0.0001)))
                    {
                        IsSplitEvenly = true;
                    }
                }

                // Computed after both lists and Estimate are in place, because the counts read all
                // three.
                UpdateCountsCommand.Execute(null);

                // Sets the same flags the commission and payment type subscriptions set, so the
                // techs get them even if those subscriptions did not emit for the new Estimate.
                var hidePanels = Estimate.CommissionType != CommissionType.Panel;
                CommissionTechs.ForEach(x => x.HidePanels = hidePanels);

                var applyDiscount = Estimate.PaymentType == PaymentType.Cash;
                CommissionTechs.ForEach(x => x.ApplyDiscount = applyDiscount);

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// The commission and payment type are written first. A null reply stops the save before
        /// any tech is sent. Navigation happens only after the techs are saved successfully.
        /// </summary>
        private async Task<bool> SaveAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            try
            {
                IsLoading = true;
                if (
                    await
                        ValroNixRepository.Current.UpdateEstimateCommissionTypeAsync(EstimateId,
                            Estimate.CommissionType, Estimate.PaymentType,
                            cancellationToken) == null) return false;
                var saveSuccessful = await
                    ValroNixRepository.Current.SaveCommissionTechs(EstimateId, Estimate.CommissionType, CommissionTechs,
                        cancellationToken);
                if (saveSuccessful) NavigateBackToTechEstimateListCommand.Execute(null);
                return saveSuccessful;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Exceptions are caught and reported as false. Only a successful delete navigates back.
        /// </summary>
        private async Task<bool> UnassignTechs()
        {
            try
            {
                IsLoading = true;
                var success = await ValroNixRepository.Current.DeleteAllTechCommissionsAndTechAssignmentsFromEstimate(EstimateId, CancellationToken);

                if (success)
                {
                    NavigateBackCommand.Execute(null);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsLoading = false;
            }

            return false;
        }

        /// <summary>
        /// Replaces the list's contents and forwards each tech's view commands into the list-level
        /// commands. The merged streams cover only the techs present during this call, and their
        /// subscriptions are disposed with ViewModelBindings.
        /// </summary>
        private void UpdateCommissionTechs(IEnumerable<CommissionTech> techs)
        {
            using (CommissionTechs.SuppressChangeNotifications())
            {
                CommissionTechs.Clear();
                CommissionTechs.AddRange(techs);

                CommissionTechs.Select(e => e.ViewCommissionEstimateCommand)
                    .Merge()
                    .Subscribe(user => ViewCommissionEstimateCommand.Execute(user))
                    .DisposeWith(ViewModelBindings.Value);

                CommissionTechs.Select(e => e.ViewCommissionPanelCommand)
                    .Merge()
                    .Subscribe(user => ViewCommissionPanelCommand.Execute(user))
                    .DisposeWith(ViewModelBindings.Value);
            }
        }

        /// <summary>
        /// Returns the share an account cannot take. For an account not in the list, it is the
        /// total of every tech's share. Otherwise it is the total of the other percent-rate techs
        /// in the same role group. Example: installers at 0.5 and 0.3 leave 0.3 unavailable to the
        /// first one.
        /// </summary>
        public double GetUnavailableEstimateCommissionPercent(int accountId)
        {
            var currentTech = CommissionTechs.FirstOrDefault(o => o.AccountId == accountId);
            if (currentTech == null) return CommissionTechs.Sum(tech => tech.WorkCompletedPercent);

            if (currentTech.Role == ProjectSiteRoleType.RepairInstaller)
                return
                    CommissionTechs.Where(
                            x => (x.AccountId != accountId) && x.Role == ProjectSiteRoleType.RepairInstaller && x.IsTechRatePercent)
                        .Sum(tech => tech.WorkCompletedPercent);

            return
                CommissionTechs.Where(
                        x => (x.AccountId != accountId) && x.Role != ProjectSiteRoleType.RepairInstaller && x.IsTechRatePercent)
                    .Sum(tech => tech.WorkCompletedPercent);
        }

        /// <summary>
        /// Assignments held by every tech except the selected account, so that tech cannot pick
        /// panels that are already taken.
        /// </summary>
        public IEnumerable<TechAssignment> GetUnavailablePanels(int selectedAccountId)
        {
            return
                CommissionTechs.Where(x => x.AccountId != selectedAccountId)
                    .Select(tech => tech.TechAssignment);
        }

        /// <summary>
        /// True when the installer group or the other percent-rate group totals more than 1.0.
        /// Exactly 1.0 does not count as exceeding. Example: installers at 0.6 and 0.5 give 1.1,
        /// which is true.
        /// </summary>
        private bool CheckAssignmentExceeds()
        {
            if (!(CommissionTechs.Where(o => o.IsTechRatePercent && o.Role == ProjectSiteRoleType.RepairInstaller)
                    .Sum(o => o.WorkCompletedPercent) > 1.0))
            {
                return CommissionTechs.Where(o => o.IsTechRatePercent && o.Role != ProjectSiteRoleType.RepairInstaller)
                           .Sum(o => o.WorkCompletedPercent) > 1.0;
            }

            return true;
        }

        /// <summary>
        /// Counts one operation for a positive full-vehicle price, each RENTAREL item, each REPL
        /// part, each RI part, each item with paint labor and each item with body labor. REPL parts
        /// with paint labor are counted again, so a REPL with two parts, one painted, adds 3.
        /// </summary>
        private int GetEstimateRepairOperationCount()
        {
            int count = (Estimate.FullVehiclePrice.HasValue && Estimate.FullVehiclePrice.Value > 0) ? 1 : 0;
            count += EstimateItems.Count(ei => ei.HasRENTARELOperation());
            count += EstimateItems.Where(ei => ei.RepairOperationREPL?.Parts != null).SelectMany(ei => ei.RepairOperationREPL.Parts).Count();
            count += EstimateItems.Where(ei => ei.RepairOperationRI?.Parts != null).SelectMany(ei => ei.RepairOperationRI.Parts).Count();
            count += EstimateItems.Count(ei => ei.TotalPricePaintLabor.GetValueOrDefault(0) > 0);
            count += EstimateItems.Count(ei => ei.TotalPriceRepairBodyLabor.GetValueOrDefault(0) > 0);
            count += EstimateItems.Where(ei => ei.HasREPLOperation() && ei.RepairOperationREPL?.Parts != null).SelectMany(ei => ei.RepairOperationREPL.Parts).Count(o => o.TotalPricePaintLabor.GetValueOrDefault(0) > 0);
            return count;
        }

        /// <summary>
        /// Adds up every tech's share regardless of role or rate type.
        /// </summary>
        private double GetAlottedEstimateCommissionPercent()
        {
            double alottedEstimateCommissionPercent = 0;

            foreach (var tech in CommissionTechs)
            {
                alottedEstimateCommissionPercent += tech.WorkCompletedPercent;
            }

            return alottedEstimateCommissionPercent;
        }

        /// <summary>
        /// Adds up each tech's assigned operations, counting a full-vehicle assignment as one.
        /// Every tech must have a non-null TechAssignment with all of its collections present.
        /// </summary>
        private int GetAlottedEstimateRepairOperationCount()
        {
            int alottedEstimateRepairOperationCount = 0;

            foreach (var tech in CommissionTechs)
            {
                alottedEstimateRepairOperationCount += ((tech.TechAssignment.FullVehiclePrice) ? 1 : 0) +
                                                    tech.TechAssignment.TechAssignmentPDRs.Count +
                                                    tech.TechAssignment.TechAssignmentREPLs.Count +
                                                    tech.TechAssignment.TechAssignmentRIs.Count +
                                                     tech.TechAssignment.TechAssignmentConventionalBodyItems.Count +
                                                     tech.TechAssignment.TechAssignmentConventionalPaintItems.Count;

            }
            return alottedEstimateRepairOperationCount;
        }
    }
}
