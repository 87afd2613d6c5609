/*
 * Holds one commission entry for an estimate, given either as a percent or as a fixed amount, and
 * turns those values into display text. RegisterObservables first builds the percent and amount
 * labels from the nullable values. It then picks one of those labels as the payment text according
 * to UsePercent, so the payment label follows whichever mode is active.
 */
namespace ValroNix.MobileCore.ViewModels.Commissions
{
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ValroNix.MobileCore.ViewModels.Estimates;
    using ReactiveUI;

    public class Commission : ViewModelBase<Commission>
    {
        private int _id;
        private int _estimateId;
        private int _accountId;
        private bool _usePercent;
        private double? _percent;
        private double? _amount;
        private Account _account;
        private Estimate _estimate;

        private ObservableAsPropertyHelper<string> _displayPercent;
        private ObservableAsPropertyHelper<string> _displayAmount;
        private ObservableAsPropertyHelper<string> _displayPayment;

        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        public bool UsePercent
        {
            get { return _usePercent; }
            set { this.RaiseAndSetIfChanged(ref _usePercent, value); }
        }

        public double? Percent
        {
            get { return _percent; }
            set { this.RaiseAndSetIfChanged(ref _percent, value); }
        }

        public double? Amount
        {
            get { return _amount; }
            set { this.RaiseAndSetIfChanged(ref _amount, value); }
        }

        public Account Account
        {
            get { return _account; }
            set { this.RaiseAndSetIfChanged(ref _account, value); }
        }

        public Estimate Estimates
        {
            get { return _estimate; }
            set { this.RaiseAndSetIfChanged(ref _estimate, value); }
        }

        public string DisplayPercent => _displayPercent.Value;
        
        public string DisplayAmount => _displayAmount.Value;
        
        public string DisplayPayment => _displayPayment.Value;

        public override string Title => string.Empty;

        public override AbstractValidator<Commission> Validator => null;

        public ReactiveCommand<Commission> SelectCommand { get; private set; }

        public Commission()
        {
        }

        /// <summary>
        /// Writes the backing fields directly, so the default Account and Estimate are in place
        /// without raising change notifications.
        /// </summary>
        protected override void Initialize()
        {
            _account = new Account();
            _estimate = new Estimate();
        }

        protected override void RegisterObservables()
        {
            // Completes at once with this instance as its result, so subscribers to the command
            // receive the Commission that was selected.
            SelectCommand = ReactiveCommand.CreateAsyncTask(_ => System.Threading.Tasks.Task.FromResult(this));

            // A null percent shows a placeholder; otherwise P0 multiplies by 100 and drops
            // decimals, so 0.25 becomes 25% under en-US culture.
            this.WhenAnyValue(vm => vm.Percent, percent => percent == null ? "-- %" : percent.Value.ToString("P0"))
                .ToProperty(this, vm => vm.DisplayPercent, out _displayPercent);

            // C0 is currency with no decimals, so 1234.4 shows as $1,234 under en-US culture; a
            // null amount shows the placeholder.
            this.WhenAnyValue(vm => vm.Amount, amount => amount == null ? "$ --" : amount.Value.ToString("C0"))
                .ToProperty(this, vm => vm.DisplayAmount, out _displayAmount);

            // This reads DisplayPercent and DisplayAmount, whose helpers are created by the two
            // calls above; registered before them, it would read helpers that are still null. With
            // UsePercent true and Percent 0.1 the payment shows 10%; with UsePercent false it
            // shows the amount text.
            this.WhenAnyValue(vm => vm.DisplayPercent, vm => vm.DisplayAmount, vm => vm.UsePercent,
                (percent, amount, usePercent) => usePercent ? percent : amount)
                .ToProperty(this, vm => vm.DisplayPayment, out _displayPayment);
        }
    }
}
