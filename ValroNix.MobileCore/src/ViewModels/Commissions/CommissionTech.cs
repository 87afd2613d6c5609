/*
 * Models one technician's commission on an estimate and turns its raw inputs into display text for
 * a list row. Settable inputs such as TechRate, IsTechRatePercent, HidePanels and the prices feed
 * ReactiveUI pipelines, built in RegisterObservables, that keep CommissionPrice and the formatted
 * strings current. A merged stream watches the TechAssignment and three of its item lists and
 * calls UpdatePanelInfo on the main scheduler. UpdatePanelInfo writes TotalPanelPrice and
 * PanelCount, which flow back into the price and count text. ViewCommissionCommand picks which of
 * two navigation commands to fire, and each of those just returns this instance.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using System;
using System.Linq;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.Extensions;
using EightBot.BigBang.Extensions;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive;
using Acr.UserDialogs;
using ValroNix.MobileCore.Services;

namespace ValroNix.MobileCore.ViewModels.Commissions
{
    public class CommissionTech : ViewModelBase<CommissionTech>
    {
        #region Fields

        /// <summary>
        /// Each helper below is assigned in RegisterObservables, and the matching getters read its
        /// Value, so those getters need that method to have run first.
        /// </summary>
        private ObservableAsPropertyHelper<double> _commissionPrice;
        private ObservableAsPropertyHelper<string> _accountNameFormatted;
        private ObservableAsPropertyHelper<string> _panelCountFormatted;
        private ObservableAsPropertyHelper<string> _commissionPriceFormatted;
        private ObservableAsPropertyHelper<string> _workCompletedPercentFormatted;
        private ObservableAsPropertyHelper<string> _commissionPercentFormatted;
        private ObservableAsPropertyHelper<string> _displayValue;


        private int _id;
        private int _accountId;
        private int _estimateId;
        private ProjectSiteRoleType? _role;
        private string _accountFirstName;
        private string _accountLastName;
        private double _workCompletedPercent;
        private double _techRate;
        private bool _isTechRatePercent;
        private int _panelCount;
        private double _totalPanelPrice;
        private double _estimateTotalPrice;
        private double _estimatePrimaryContactDiscount;
        private bool _hidePanels;
        private bool _alertPercent;
        private bool _applyDiscount;
        private bool _hidePrice;
        private bool _hideCommissionPercent;
        /// <summary>
        /// Replaced with a fresh TechAssignment in Initialize so the panel-count stream starts with
        /// an assignment to observe.
        /// </summary>
        private TechAssignment _techAssignment;

        #endregion

        #region Properties

        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value, nameof(Id)); }
        }

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value, nameof(AccountId)); }
        }

        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value, nameof(EstimateId)); }
        }

        public ProjectSiteRoleType? Role
        {
            get { return _role; }
            set { this.RaiseAndSetIfChanged(ref _role, value, nameof(Role)); }
        }

        public string AccountFirstName
        {
            get { return _accountFirstName; }
            set { this.RaiseAndSetIfChanged(ref _accountFirstName, value, nameof(AccountFirstName)); }
        }

        public string AccountLastName
        {
            get { return _accountLastName; }
            set { this.RaiseAndSetIfChanged(ref _accountLastName, value, nameof(AccountLastName)); }
        }

        public double WorkCompletedPercent
        {
            get { return _workCompletedPercent; }
            set { this.RaiseAndSetIfChanged(ref _workCompletedPercent, value, nameof(WorkCompletedPercent)); }
        }

        public double TechRate
        {
            get { return _techRate; }
            set { this.RaiseAndSetIfChanged(ref _techRate, value, nameof(TechRate)); }
        }

        public bool IsTechRatePercent
        {
            get { return _isTechRatePercent; }
            set { this.RaiseAndSetIfChanged(ref _isTechRatePercent, value, nameof(IsTechRatePercent)); }
        }

        /// <summary>
        /// Written only by UpdatePanelInfo, from the sizes of the TechAssignment lists.
        /// </summary>
        public int PanelCount
        {
            get { return _panelCount; }
            private set { this.RaiseAndSetIfChanged(ref _panelCount, value, nameof(PanelCount)); }
        }

        /// <summary>
        /// Written only by UpdatePanelInfo. It is the base of CommissionPrice when the rate is a
        /// percent and panels are shown.
        /// </summary>
        public double TotalPanelPrice
        {
            get { return _totalPanelPrice; }
            private set { this.RaiseAndSetIfChanged(ref _totalPanelPrice, value, nameof(TotalPanelPrice)); }
        }

        public double EstimateTotalPrice
        {
            get { return _estimateTotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _estimateTotalPrice, value, nameof(EstimateTotalPrice)); }
        }

        public double EstimatePrimaryContactDiscount
        {
            get { return _estimatePrimaryContactDiscount; }
            set { this.RaiseAndSetIfChanged(ref _estimatePrimaryContactDiscount, value, nameof(EstimatePrimaryContactDiscount)); }
        }

        public bool HidePanels
        {
            get { return _hidePanels; }
            set { this.RaiseAndSetIfChanged(ref _hidePanels, value, nameof(HidePanels)); }
        }

        public bool AlertPercent
        {
            get { return _alertPercent; }
            set { this.RaiseAndSetIfChanged(ref _alertPercent, value, nameof(AlertPercent)); }
        }

        public bool ApplyDiscount
        {
            get { return _applyDiscount; }
            set { this.RaiseAndSetIfChanged(ref _applyDiscount, value, nameof(ApplyDiscount)); }
        }

        /// <summary>
        /// Starts true because Initialize sets the backing field directly, which raises no change
        /// notification for that first value.
        /// </summary>
        public bool HidePrice
        {
            get { return _hidePrice; }
            set { this.RaiseAndSetIfChanged(ref _hidePrice, value, nameof(HidePrice)); }
        }

        public bool HideCommissionPercent
        {
            get { return _hideCommissionPercent; }
            set { this.RaiseAndSetIfChanged(ref _hideCommissionPercent, value, nameof(HideCommissionPercent)); }
        }

        public TechAssignment TechAssignment
        {
            get { return _techAssignment; }
            set { this.RaiseAndSetIfChanged(ref _techAssignment, value, nameof(TechAssignment)); }
        }

        /// <summary>
        /// For a flat fee this equals TechRate unchanged. For a percent it is TechRate times either
        /// EstimateTotalPrice × WorkCompletedPercent (panels hidden) or TotalPanelPrice (panels
        /// shown), rounded to two decimals. Example: rate 0.1, panels hidden, total 1000 and 50%
        /// done gives 0.1 × 500 = 50.00. With panels shown and a panel total of 840 it gives 84.00.
        /// </summary>
        public double CommissionPrice
        {
            get { return _commissionPrice.Value; }
        }

        public string AccountNameFormatted
        {
            get { return _accountNameFormatted.Value; }
        }

        /// <summary>
        /// Falls back to an empty string if the helper's value is null.
        /// </summary>
        public string PanelCountFormatted
        {
            get { return _panelCountFormatted.Value ?? string.Empty; }
        }

        public string CommissionPriceFormatted
        {
            get { return _commissionPriceFormatted.Value; }
        }

        public string WorkCompletedPercentFormatted
        {
            get { return _workCompletedPercentFormatted.Value; }
        }

        public string CommissionPercentFormatted
        {
            get { return _commissionPercentFormatted.Value; }
        }

        public string DisplayValue
        {
            get { return _displayValue.Value ?? string.Empty; }
        }

        /// <summary>
        /// Fires one of the two commands below, depending on HidePanels and IsTechRatePercent. It
        /// completes with Unit on every path.
        /// </summary>
        public ReactiveCommand<Unit> ViewCommissionCommand { get; private set; }

        /// <summary>
        /// Both this and ViewCommissionEstimateCommand emit this same instance, so subscribers
        /// receive the technician row to act on.
        /// </summary>
        public ReactiveCommand<CommissionTech> ViewCommissionPanelCommand { get; private set; }

        public ReactiveCommand<CommissionTech> ViewCommissionEstimateCommand { get; private set; }

        #endregion

        public CommissionTech()
        {

        }

        #region ViewModelBase

        public override string Title
        {
            get { return string.Empty; }
        }

        public override AbstractValidator<CommissionTech> Validator
        {
            get { return null; }
        }

        protected override void Initialize()
        {
            this.TechAssignment = new TechAssignment();
            _hidePrice = true;
        }

        protected override void RegisterObservables()
        {
            ViewCommissionPanelCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult<CommissionTech>(this));
            ViewCommissionEstimateCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult<CommissionTech>(this));
            // Routing works in three cases. Panels hidden with a percent rate fires the estimate
            // command. Panels hidden with a flat fee fires nothing. Panels shown fires the panel
            // command whatever the rate type.
            ViewCommissionCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                if(HidePanels)
                {
                    if(IsTechRatePercent)
                    {
                        ViewCommissionEstimateCommand.Execute(null);
                    }
                }
                else
                {
                    ViewCommissionPanelCommand.Execute(null);
                }

                return Task.FromResult(Unit.Default);
            });

            _commissionPrice = this.WhenAnyValue(vm => vm.EstimateTotalPrice, vm => vm.WorkCompletedPercent, vm => vm.TechRate, vm => vm.TotalPanelPrice, vm => vm.HidePanels, vm => vm.IsTechRatePercent,
                (estimatedTotalPrice, workCompletedPercent, techRate, totalPanelPrice, hide, isTechRatePercent) =>
            {
                // A flat-fee rate is already an amount, so it skips the percent math and the
                // rounding.
                if(!isTechRatePercent)
                {
                    return techRate;
                }

                return Math.Round(techRate * (hide ? estimatedTotalPrice * workCompletedPercent : totalPanelPrice), 2);
            }).ToProperty(this, vm => vm.CommissionPrice);

            _accountNameFormatted = this.WhenAnyValue(x => x.AccountFirstName, x => x.AccountLastName, x => x.Role, (fname, lname, role) =>
            {
                 // With a role, this yields the first and last name followed by the readable role
                 // in parentheses, trimmed. Without a role, the two names are joined by one space
                 // and not trimmed, so a null name leaves that space in the text.
                 return (!role.HasValue) ? $"{fname} {lname}" : $"{fname} {lname} ({role.ToReadableString()})".Trim();
            }).ToProperty(this, vm => vm.AccountNameFormatted);

            // C2 formats with the current culture's currency symbol and two decimals.
            _commissionPriceFormatted = this.WhenAnyValue(x => x.CommissionPrice, price => price.ToString("C2")).ToProperty(this, vm => vm.CommissionPriceFormatted);

            // Examples: 0 gives Operations not selected, 1 gives 1 Operation, and 3 gives 3
            // Operations. The empty string passed to ToProperty is the value before the first
            // emission.
            _panelCountFormatted = this.WhenAnyValue(vm => vm.PanelCount, count =>
            {
                switch (count)
                {
                    case 1:
                        return "1 Operation";
                    case 0:
                        return "Operations not selected";
                    default:
                        return $"{count} Operations";
                }
            }).ToProperty(this, vm => vm.PanelCountFormatted, string.Empty);

            // Only percent-rate technicians show a share: 0.5 is formatted with no decimals as 50
            // percent (spacing depends on culture), followed by Assigned. A flat fee yields an
            // empty string.
            _workCompletedPercentFormatted = this.WhenAnyValue(vm => vm.WorkCompletedPercent, vm => vm.IsTechRatePercent, 
                (percent, isTechRatePercent) => (isTechRatePercent) ? $"{percent.ToString("P0")} Assigned" : string.Empty).ToProperty(this, vm => vm.WorkCompletedPercentFormatted);

            // P2 shows the rate as a percent with two decimals, so 0.125 becomes 12.50%. A flat
            // fee shows Flat Fee instead.
            _commissionPercentFormatted = this.WhenAnyValue(vm => vm.TechRate, vm => vm.IsTechRatePercent,
                (percent, isTechRatePercent) => (!isTechRatePercent) ? "Flat Fee" : $"{percent.ToString("P2")} Commission").ToProperty(this, vm => vm.CommissionPercentFormatted);

            // Picks the work-percent text when panels are hidden and the operation-count text
            // otherwise. Because it watches both formatted properties, it updates whenever either
            // source text changes.
            _displayValue = this.WhenAnyValue(vm => vm.HidePanels, vm => vm.PanelCountFormatted, vm => vm.WorkCompletedPercentFormatted,
                (hidePanels, pcf, wcpf) =>
                {
                    return (hidePanels) ? wcpf : pcf;
                }).ToProperty(this, vm => vm.DisplayValue, string.Empty);

            // Recounts panels whenever the assignment is replaced or any of its RI, REPL or RENTAREL
            // lists changes size. Changes in the conventional body or paint lists or in
            // FullVehiclePrice do not trigger this and are picked up only on the next recount.
            Observable.Merge(
                this.WhenAnyValue(vm => vm.TechAssignment).Select(_ => Unit.Default),
                this.WhenAnyObservable(vm => vm.TechAssignment.TechAssignmentRIs.CountChanged).Select(_ => Unit.Default),
                this.WhenAnyObservable(vm => vm.TechAssignment.TechAssignmentREPLs.CountChanged).Select(_ => Unit.Default),
                this.WhenAnyObservable(vm => vm.TechAssignment.TechAssignmentPDRs.CountChanged).Select(_ => Unit.Default)
                ).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ => await UpdatePanelInfo());
        }

        #endregion

        /// <summary>
        /// Computes TotalPanelPrice via Task.Run, then counts items after the await. The count adds
        /// the PDR, REPL, RI, conventional body and conventional paint lists, for example 2 + 1 + 0
        /// + 1 + 0 = 4. Setting TotalPanelPrice re-runs the CommissionPrice pipeline.
        /// </summary>
        public async Task UpdatePanelInfo()
        {
            this.TotalPanelPrice = await Task.Run(() => this.TechAssignment.CalculateTotalPanelPrice());
            this.PanelCount = this.TechAssignment.TechAssignmentPDRs.Count + this.TechAssignment.TechAssignmentREPLs.Count + this.TechAssignment.TechAssignmentRIs.Count + this.TechAssignment.TechAssignmentConventionalBodyItems.Count + this.TechAssignment.TechAssignmentConventionalPaintItems.Count;
            // A full-vehicle price counts as one more operation, so the example above becomes 5
            // when FullVehiclePrice is true.
            this.PanelCount += this.TechAssignment.FullVehiclePrice ? 1 : 0;
        }
    }
}
