/*
 * Holds one invoice as a reactive view model. Each property with a backing field stores its value
 * through RaiseAndSetIfChanged, which raises a change notification only when the new value differs
 * from the old one. No amount is computed here: the prices, taxes, discount and paid figures are
 * kept exactly as assigned. Initialize creates the empty EstimateItems list, and
 * RegisterObservables builds the three commands and the DisplayNumber pipeline from Number and
 * ParentNumber. DisplayNumber and the commands exist only after RegisterObservables has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Validators.Invoicing;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Quotes;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class Invoice : ViewModelBase<Invoice>
    {
        /// <summary>
        /// Created together with the view model, so Validator hands out this single instance for
        /// the object's whole life, even before Initialize runs.
        /// </summary>
        readonly InvoiceValidator invoiceValidator = new InvoiceValidator();

        #region Fields

        private int _invoiceId;
        private int? _parentInvoiceId;
        private int? _estimateAccountId;
        private int? _estimateProjectId;
        private Invoice _parentInvoice;
        private int _accountId;
        private Account _account;
        private int? _payingAccountId;
        private Account _payingAccount;
        private int _number;
        private int? _parentNumber;
        private double? _discount;
        private double? _partPrice;
        private double? _rentarelPrice;
        private double? _laborPrice;
        private double? _subtotalPrice;
        private double? _totalPrice;
        private double? _totalDiscountPrice;
        private double? _totalTaxesPrice;
        private double? _tax;
        private double? _amountPaid;
        private double? _amountUnpaid;
        private bool _isPaid;
        private bool _isVoided;
        private int? _quoteId;
        private Quote _quote;
        private int? _estimateId;
        private Estimate _estimate;
        private DateTimeOffset? _sentDate;
        private DateTimeOffset? _dueDate;
        private DateTimeOffset? _lastPaymentDate;
        private bool _isTotalPriceOverridden;
        private bool _hasCommissions;
        private byte[] _pdfContent;
        private string _pdfUrl;
        /// <summary>
        /// Assigned by ToProperty in RegisterObservables and null until then, so reading
        /// DisplayNumber before that call throws.
        /// </summary>
        private ObservableAsPropertyHelper<string> _displayNumber;

        #endregion

        #region Properties

        public int InvoiceId
        {
            get { return _invoiceId; }
            set { this.RaiseAndSetIfChanged(ref _invoiceId, value); }
        }

        public int? ParentInvoiceId
        {
            get { return _parentInvoiceId; }
            set { this.RaiseAndSetIfChanged(ref _parentInvoiceId, value); }
        }

        public int? EstimateAccountId
        {
            get { return _estimateAccountId; }
            set { this.RaiseAndSetIfChanged(ref _estimateAccountId, value); }
        }

        public int? EstimateProjectId
        {
            get { return _estimateProjectId; }
            set { this.RaiseAndSetIfChanged(ref _estimateProjectId, value); }
        }

        public Invoice ParentInvoice
        {
            get { return _parentInvoice; }
            set { this.RaiseAndSetIfChanged(ref _parentInvoice, value); }
        }

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        public Account Account
        {
            get { return _account; }
            set { this.RaiseAndSetIfChanged(ref _account, value); }
        }

        public int? PayingAccountId
        {
            get { return _payingAccountId; }
            set { this.RaiseAndSetIfChanged(ref _payingAccountId, value); }
        }

        public Account PayingAccount
        {
            get { return _payingAccount; }
            set { this.RaiseAndSetIfChanged(ref _payingAccount, value); }
        }

        public int Number
        {
            get { return _number; }
            set { this.RaiseAndSetIfChanged(ref _number, value); }
        }

        public int? ParentNumber
        {
            get { return _parentNumber; }
            set { this.RaiseAndSetIfChanged(ref _parentNumber, value); }
        }

        public double? Discount
        {
            get { return _discount; }
            set { this.RaiseAndSetIfChanged(ref _discount, value); }
        }

        public double? PartPrice
        {
            get { return _partPrice; }
            set { this.RaiseAndSetIfChanged(ref _partPrice, value); }
        }

        public double? RentarelPrice
        {
            get { return _rentarelPrice; }
            set { this.RaiseAndSetIfChanged(ref _rentarelPrice, value); }
        }

        public double? LaborPrice
        {
            get { return _laborPrice; }
            set { this.RaiseAndSetIfChanged(ref _laborPrice, value); }
        }

        public double? SubtotalPrice
        {
            get { return _subtotalPrice; }
            set { this.RaiseAndSetIfChanged(ref _subtotalPrice, value); }
        }

        public double? TotalPrice
        {
            get { return _totalPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }

        public double? TotalDiscountPrice
        {
            get { return _totalDiscountPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalDiscountPrice, value); }
        }

        public double? TotalTaxesPrice
        {
            get { return _totalTaxesPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalTaxesPrice, value); }
        }

        public double? Tax
        {
            get { return _tax; }
            set { this.RaiseAndSetIfChanged(ref _tax, value); }
        }

        public double? AmountPaid
        {
            get { return _amountPaid; }
            set { this.RaiseAndSetIfChanged(ref _amountPaid, value); }
        }

        public double? AmountUnpaid
        {
            get { return _amountUnpaid; }
            set { this.RaiseAndSetIfChanged(ref _amountUnpaid, value); }
        }

        public bool IsPaid
        {
            get { return _isPaid; }
            set { this.RaiseAndSetIfChanged(ref _isPaid, value); }
        }

        public bool IsVoided
        {
            get { return _isVoided; }
            set { this.RaiseAndSetIfChanged(ref _isVoided, value); }
        }

        public int? QuoteId
        {
            get { return _quoteId; }
            set { this.RaiseAndSetIfChanged(ref _quoteId, value); }
        }

        public Quote Quote
        {
            get { return _quote; }
            set { this.RaiseAndSetIfChanged(ref _quote, value); }
        }
        public int? EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }

        public Estimate Estimate
        {
            get { return _estimate; }
            set { this.RaiseAndSetIfChanged(ref _estimate, value); }
        }

        /// <summary>
        /// This is a plain auto-property with no change notification, unlike the properties above.
        /// Replacing the sequence will not update bindings or WhenAnyValue observers.
        /// </summary>
        public IEnumerable<int> QuoteEstimateIds { get; set; }

        public DateTimeOffset? SentDate
        {
            get { return _sentDate; }
            set { this.RaiseAndSetIfChanged(ref _sentDate, value); }
        }

        public DateTimeOffset? DueDate
        {
            get { return _dueDate; }
            set { this.RaiseAndSetIfChanged(ref _dueDate, value); }
        }

        public DateTimeOffset? LastPaymentDate
        {
            get { return _lastPaymentDate; }
            set { this.RaiseAndSetIfChanged(ref _lastPaymentDate, value); }
        }

        public bool IsTotalPriceOverridden
        {
            get { return _isTotalPriceOverridden; }
            set { this.RaiseAndSetIfChanged(ref _isTotalPriceOverridden, value); }
        }

        public bool HasCommissions
        {
            get { return _hasCommissions; }
            set { this.RaiseAndSetIfChanged(ref _hasCommissions, value); }
        }

        /// <summary>
        /// RaiseAndSetIfChanged compares arrays by reference. Assigning a new array with identical
        /// bytes still raises a change, while editing the current array in place raises none.
        /// </summary>
        public byte[] PdfContent
        {
            get { return _pdfContent; }
            set { this.RaiseAndSetIfChanged(ref _pdfContent, value); }
        }

        public string PdfUrl
        {
            get { return _pdfUrl; }
            set { this.RaiseAndSetIfChanged(ref _pdfUrl, value); }
        }
        #endregion

        /// <summary>
        /// Invoices supply no title text, so this is always an empty string.
        /// </summary>
        public override string Title => string.Empty;

        public override FluentValidation.AbstractValidator<Invoice> Validator
        {
            get { return this.invoiceValidator; }
        }

        /// <summary>
        /// The setter is private, so the list instance is replaced only in Initialize. Callers
        /// change its contents rather than the reference, which keeps existing subscriptions to the
        /// list valid.
        /// </summary>
        public ReactiveList<EstimateItem> EstimateItems { get; private set; }

        /// <summary>
        /// This is read-only and derived from Number and ParentNumber by the pipeline in
        /// RegisterObservables.
        /// </summary>
        public string DisplayNumber => _displayNumber.Value;

        /// <summary>
        /// Each of the three commands ignores its parameter and emits the InvoiceId current at
        /// execution time. Subscribers to the command decide what that id is used for.
        /// </summary>
        public ReactiveCommand<int> AcceptCommand { get; private set; }
        public ReactiveCommand<int> DeleteCommand { get; private set; }
        public ReactiveCommand<int> ViewInvoiceCommand { get; private set; }

        /// <summary>
        /// Base setup runs first, and then EstimateItems gets an empty list, so consumers can add
        /// items without checking for null.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            
            EstimateItems = new ReactiveList<EstimateItem>();
        }

        protected override void RegisterObservables()
        {
            // Task.FromResult is already complete, so the command yields its value at once.
            // InvoiceId is read each time the command executes, not when the command is built, so
            // a later id change is picked up.
            AcceptCommand = ReactiveCommand.CreateAsyncTask<int>(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(InvoiceId);
            });

            // This uses the same pattern as AcceptCommand. It only reports the id and performs no
            // deletion itself.
            DeleteCommand = ReactiveCommand.CreateAsyncTask<int>(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(InvoiceId);
            });

            ViewInvoiceCommand = ReactiveCommand.CreateAsyncTask<int>(async _ =>
            {
                return await System.Threading.Tasks.Task.FromResult(InvoiceId);
            });

            // WhenAnyValue emits the current pair immediately and again whenever either property
            // changes, so DisplayNumber always has a value once this is wired.
            this.WhenAnyValue(vm => vm.Number, vm => vm.ParentNumber)
                .Select(x =>
                {
                    // Without a parent number, the display is just Number: Number 42 with
                    // ParentNumber null gives "42".
                    if (!x.Item2.HasValue)
                    {
                        return x.Item1.ToString();
                    }

                    // With a parent, the parent comes first and is joined by a hyphen:
                    // ParentNumber 7 and Number 42 give "7-42".
                    return $"{x.Item2.Value}-{x.Item1}";
                })
                .ToProperty(this, vm => vm.DisplayNumber, out _displayNumber);
        }
    }
}
