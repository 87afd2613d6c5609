/*
 * Works out one tech's commission on an estimate: how much of the estimate total is still open to
 * commission, how much is left once this tech's share is counted, and a labelled text for each
 * figure. The tech's WorkCompletedPercent, WorkPrice, their float mirrors and two editable text
 * fields are kept in step by subscriptions that feed one another. That cycle settles because
 * RaiseAndSetIfChanged only notifies when a value actually differs. Changing the tech, the total
 * or the unavailable percent recomputes WorkPrice through LoadCommand, but only when the total is
 * above zero.
 */
namespace ValroNix.MobileCore.ViewModels.Commissions
{
    using System;
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ReactiveUI;
    using System.Reactive;

    public class CommissionEstimate : ViewModelBase<CommissionEstimate>
	{
        private CommissionTech _commissionTech;
        private double _workPrice;
        private double _estimateTotalPrice;
        /// <summary>
        /// Share of the estimate total already committed elsewhere, as a fraction where 1 means the
        /// whole total; the derived values subtract it from 1.
        /// </summary>
        private double _unavailableEstimateCommissionPercent;
        private bool _canEdit;
        private bool _isEstimateOwner;
        /// <summary>
        /// The tech's percent narrowed to float, with its text form in the next field as a percent
        /// with two decimals; edits to either one flow back into the tech's percent.
        /// </summary>
        private float _workPercentFloat;
        private string _workPercentFloatField;
        /// <summary>
        /// WorkPrice narrowed to float, with its text form in the next field; edits to either one
        /// flow back into WorkPrice.
        /// </summary>
        private float _workPriceFloat;
        private string _workPriceFloatField;
        private string _commissionPercentField;

        private ObservableAsPropertyHelper<float> _estimateTotalPriceFloat;
        private ObservableAsPropertyHelper<double> _estimateCommissionPercentAvailable;
        private ObservableAsPropertyHelper<double> _estimateTotalPriceAvailable;
        private ObservableAsPropertyHelper<double> _estimateCommissionPercentRemaining;
        private ObservableAsPropertyHelper<double> _estimateTotalPriceRemaining;
        private ObservableAsPropertyHelper<string> _techHeader;
        private ObservableAsPropertyHelper<string> _estimateTotalPriceFormatted;
        private ObservableAsPropertyHelper<string> _estimateCommissionPercentRemainingFormatted;
        private ObservableAsPropertyHelper<string> _estimateTotalPriceRemainingFormatted;
        private ObservableAsPropertyHelper<string> _commissionPercentFormatted;
        private ObservableAsPropertyHelper<string> _commissionTechPriceFormatted;
        private ObservableAsPropertyHelper<bool> _isNotEstimateOwner;

        public CommissionTech CommissionTech
        {
            get { return _commissionTech; }
            set { this.RaiseAndSetIfChanged(ref _commissionTech, value); }
        }

        public double WorkPrice
        {
            get { return _workPrice; }
            set { this.RaiseAndSetIfChanged(ref _workPrice, value); }
        }

        public double EstimateTotalPrice
        {
            get { return _estimateTotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _estimateTotalPrice, value); }
        }

        public double UnavailableEstimateCommissionPercent
        {
            get { return _unavailableEstimateCommissionPercent; }
            set { this.RaiseAndSetIfChanged(ref _unavailableEstimateCommissionPercent, value); }
        }

        public bool CanEdit
        {
            get { return _canEdit; }
            set { this.RaiseAndSetIfChanged(ref _canEdit, value); }
        }

        public bool IsEstimateOwner
        {
            get { return _isEstimateOwner; }
            set { this.RaiseAndSetIfChanged(ref _isEstimateOwner, value); }
        }

        public float WorkPercentFloat
        {
            get { return _workPercentFloat; }
            set { this.RaiseAndSetIfChanged(ref _workPercentFloat, value); }
        }

        public string WorkPercentFloatField
        {
            get { return _workPercentFloatField; }
            set { this.RaiseAndSetIfChanged(ref _workPercentFloatField, value); }
        }

        public float WorkPriceFloat
        {
            get { return _workPriceFloat; }
            set { this.RaiseAndSetIfChanged(ref _workPriceFloat, value); }
        }

        public string WorkPriceFloatField
        {
            get { return _workPriceFloatField; }
            set { this.RaiseAndSetIfChanged(ref _workPriceFloatField, value); }
        }

        public string CommissionPercentField
        {
            get { return _commissionPercentField; }
            set { this.RaiseAndSetIfChanged(ref _commissionPercentField, value); }
        }
        
        public override string Title => "Commission Details";

        public override AbstractValidator<CommissionEstimate> Validator => null;

        public float EstimateTotalPriceFloat => _estimateTotalPriceFloat.Value;
        public double EstimateCommissionPercentAvailable => _estimateCommissionPercentAvailable.Value;
        public double EstimateTotalPriceAvailable => _estimateTotalPriceAvailable.Value;
        public double EstimateCommissionPercentRemaining => _estimateCommissionPercentRemaining.Value;
        public double EstimateTotalPriceRemaining => _estimateTotalPriceRemaining.Value;
        public string TechHeader => _techHeader.Value;
        public string EstimateTotalPriceFormatted => _estimateTotalPriceFormatted.Value;
        public string EstimateCommissionPercentRemainingFormatted => _estimateCommissionPercentRemainingFormatted.Value;
        public string EstimateTotalPriceRemainingFormatted => _estimateTotalPriceRemainingFormatted.Value;
        public string CommissionPercentFormatted => _commissionPercentFormatted.Value;
        public string CommissionTechPriceFormatted => _commissionTechPriceFormatted.Value;
        public bool IsNotEstimateOwner => _isNotEstimateOwner.Value;

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> DoneCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<bool> AssignRemainingCommand { get; private set; }

        public CommissionEstimate(CommissionTech commissionTech, double estimateTotalPrice, double unavailableEstimateCommissionPercent, bool canEdit, bool isEstimateOwner)
        {
            // A null tech is rejected before any property is set, so this constructor never
            // assigns a null CommissionTech.
            if (commissionTech == null)
            {
                throw new ArgumentNullException(nameof(commissionTech));
            }
            CommissionTech = commissionTech;
            EstimateTotalPrice = estimateTotalPrice;
            UnavailableEstimateCommissionPercent = unavailableEstimateCommissionPercent;
            CanEdit = canEdit;
            IsEstimateOwner = isEstimateOwner;
        }

        protected override void Initialize()
        {
            // Gives the CommissionTech chains a non-null object to observe until a tech is
            // assigned. The field is written directly, so no change notification is raised.
            _commissionTech = new CommissionTech();
            _isEstimateOwner = false;
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
            // NavigateBackCommand is assigned on the next statement, but it already exists when
            // this lambda runs, because the lambda only runs when DoneCommand is executed.
            DoneCommand = ReactiveCommand.CreateAsyncTask(_ => 
            {
                NavigateBackCommand.Execute(null);
                return System.Threading.Tasks.Task.FromResult(Unit.Default);
            });
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(_ => System.Threading.Tasks.Task.FromResult(Unit.Default));
            // Completes at once with the result of AssignRemainingPercent.
            AssignRemainingCommand = ReactiveCommand.CreateAsyncTask(_ => System.Threading.Tasks.Task.FromResult(AssignRemainingPercent()));

            this.WhenAnyValue(vm => vm.EstimateTotalPrice, etp => (float)etp)
                .ToProperty(this, vm => vm.EstimateTotalPriceFloat, out _estimateTotalPriceFloat);

            // With 0.3 unavailable, 0.7 is available.
            this.WhenAnyValue(vm => vm.UnavailableEstimateCommissionPercent, uecp => 1 - uecp)
                .ToProperty(this, vm => vm.EstimateCommissionPercentAvailable, out _estimateCommissionPercentAvailable);

            // A total of 1000 with 0.7 available gives 700.
            this.WhenAnyValue(vm => vm.EstimateTotalPrice, vm => vm.EstimateCommissionPercentAvailable, (etp, ecpa) => etp * ecpa)
                .ToProperty(this, vm => vm.EstimateTotalPriceAvailable, out _estimateTotalPriceAvailable);

            // With 0.3 unavailable and a tech share of 0.2, 0.5 remains. The result goes negative
            // when the two shares add up to more than 1.
            this.WhenAnyValue(vm => vm.UnavailableEstimateCommissionPercent, vm => vm.CommissionTech.WorkCompletedPercent, (uecp, ctwcp) => 1 - uecp - ctwcp)
                .ToProperty(this, vm => vm.EstimateCommissionPercentRemaining, out _estimateCommissionPercentRemaining);

            this.WhenAnyValue(vm => vm.EstimateTotalPrice, vm => vm.EstimateCommissionPercentRemaining, (etp, ecpr) => etp * ecpr)
                .ToProperty(this, vm => vm.EstimateTotalPriceRemaining, out _estimateTotalPriceRemaining);

            this.WhenAnyValue(vm => vm.CommissionTech.AccountNameFormatted, (string name) => $"{name} Commission")
                .ToProperty(this, vm => vm.TechHeader, out _techHeader);

            // A tech percent of 0.25 on a total of 1000 sets WorkPrice to 250. The WorkPrice
            // subscription below then computes 250 / 1000 = 0.25, the same value, so no further
            // change follows.
            this.WhenAnyValue(vm => vm.CommissionTech.WorkCompletedPercent)
                .Subscribe(percent =>
                {
                    WorkPrice = EstimateTotalPrice * percent;
                });

            this.WhenAnyValue(vm => vm.WorkPrice)
                .Subscribe(price =>
                {
                    // With an EstimateTotalPrice of zero no price is a share of it, so the
                    // tech's percent is kept.
                    if (EstimateTotalPrice != 0)
                        CommissionTech.WorkCompletedPercent = price / EstimateTotalPrice;
                });

            // The tech's percent is a double but passes through this float. A value such as 0.1
            // comes back as its nearest float value, so after one round trip the tech's percent
            // may settle on that value.
            this.WhenAnyValue(vm => vm.WorkPercentFloat)
                .Subscribe(percent =>
                {
                    CommissionTech.WorkCompletedPercent = percent;
                });

            this.WhenAnyValue(vm => vm.CommissionTech.WorkCompletedPercent)
                .Subscribe(percent =>
                {
                    WorkPercentFloat = (float)percent;
                });

            this.WhenAnyValue(vm => vm.WorkPriceFloat)
                .Subscribe(amount =>
                {
                    WorkPrice = WorkPriceFloat;
                });

            this.WhenAnyValue(vm => vm.WorkPrice)
                .Subscribe(amount =>
                {
                    WorkPriceFloat = (float)amount;
                });

            // 0.1234 becomes the text 12.34, using the current culture's decimal separator.
            this.WhenAnyValue(vm => vm.WorkPercentFloat)
                .Subscribe(percent =>
                {
                    WorkPercentFloatField = (percent * 100).ToString("F2");
                });

            // Text that does not parse as a float, such as an empty field, leaves the percent
            // unchanged. Parsed text such as 12.5 becomes 0.125, rounded to four decimals so the
            // percent keeps two decimal places.
            this.WhenAnyValue(vm => vm.WorkPercentFloatField)
                .Subscribe(percentField =>
                {
                    float amount;
                    if (float.TryParse(percentField, out amount))
                    {
                        WorkPercentFloat = (float)Math.Round((amount / 100), 4);
                    }
                });

            // N gives two decimals with group separators, so 1234.5 shows as 1,234.50 under en-US
            // culture.
            this.WhenAnyValue(vm => vm.WorkPriceFloat)
                .Subscribe(amount =>
                {
                    WorkPriceFloatField = Math.Round(amount, 2).ToString("N");
                });

            // Unparseable text leaves the price unchanged; parsed text is rounded to cents before
            // it feeds WorkPrice.
            this.WhenAnyValue(vm => vm.WorkPriceFloatField)
                .Subscribe(amountField =>
                {
                    float amount;
                    if (float.TryParse(amountField, out amount))
                    {
                        WorkPriceFloat = (float)Math.Round(amount, 2);
                    }
                });

            // The last argument, false, is the value used until the first IsEstimateOwner value
            // arrives.
            this.WhenAnyValue(vm => vm.IsEstimateOwner, ieo => !ieo)
                .ToProperty(this, vm => vm.IsNotEstimateOwner, out _isNotEstimateOwner, false);

            this.WhenAnyValue(vm => vm.EstimateTotalPrice, (double etp) => $"Estimate Total Price: {etp:C}")
                .ToProperty(this, vm => vm.EstimateTotalPriceFormatted, out _estimateTotalPriceFormatted);

            this.WhenAnyValue(vm => vm.EstimateCommissionPercentRemaining, (double etp) => $"Percent Remaining: {etp:P0}")
                .ToProperty(this, vm => vm.EstimateCommissionPercentRemainingFormatted, out _estimateCommissionPercentRemainingFormatted);

            this.WhenAnyValue(vm => vm.EstimateTotalPriceRemaining, (double etp) => $"Funds Remaining: {etp:C}")
                .ToProperty(this, vm => vm.EstimateTotalPriceRemainingFormatted, out _estimateTotalPriceRemainingFormatted);

            // When the rate is not a percent, the label reads Flat Fee and TechRate is not shown.
            // Otherwise a rate of 0.15 shows as Commission Percent: 15% under en-US culture.
            this.WhenAnyValue(vm => vm.CommissionTech.TechRate, vm => vm.CommissionTech.IsTechRatePercent, (cp, isTechRatePercent) => !isTechRatePercent ? "Flat Fee" : $"Commission Percent: {cp:P0}")
                .ToProperty(this, vm => vm.CommissionPercentFormatted, out _commissionPercentFormatted);

            this.WhenAnyValue(vm => vm.CommissionTech.CommissionPrice, (double ctcp) => $"Tech Commission: {ctcp:C}")
                .ToProperty(this, vm => vm.CommissionTechPriceFormatted, out _commissionTechPriceFormatted);

            // Fires whenever any of the three values changes. The load runs only when there is a
            // tech and a total above zero; a zero or negative total skips it.
            this.WhenAnyValue(vm => vm.CommissionTech, vm => vm.EstimateTotalPrice, vm => vm.UnavailableEstimateCommissionPercent)
                .Subscribe(_ =>
                {
                    if (CommissionTech != null && EstimateTotalPrice > 0)
                    {
                        LoadCommand.Execute(null);
                    }
                });
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task, so IsLoading goes true and
        /// back to false within this one call. A tech percent of 0.2 on a total of 1000 sets
        /// WorkPrice to 200, which then drives the float and text mirrors.
        /// </summary>
        private System.Threading.Tasks.Task<bool> LoadAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                IsLoading = true;

                WorkPrice = CommissionTech.WorkCompletedPercent * EstimateTotalPrice;

                return System.Threading.Tasks.Task.FromResult(true);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Gives the tech the whole share not already taken: with 0.3 unavailable, the tech gets
        /// 0.7 and true is returned. With 1.2 unavailable nothing changes and false is returned;
        /// exactly 1 unavailable sets the tech to 0.
        /// </summary>
        private bool AssignRemainingPercent()
        {
            if (1 - UnavailableEstimateCommissionPercent < 0)
            {
                return false;
            }
            CommissionTech.WorkCompletedPercent = 1 - UnavailableEstimateCommissionPercent;
            return true;
        }
    }
}
