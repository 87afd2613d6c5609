/*
 * Wraps one payable invoice as a ReactiveUI view model for display. The settable properties raise
 * change notifications through RaiseAndSetIfChanged. RegisterObservables turns those changes into
 * read-only derived values: a number label, the unpaid amount, the owner's name, due-date text and
 * unpaid-amount text. Each derived value is recomputed whenever one of its source properties
 * changes.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using Splat;
using EightBot.BigBang.Extensions;
using AutoMapper;
using ValroNix.API.Client;

namespace ValroNix.MobileCore.ViewModels.Accounting
{
	public class Payable : ViewModelBase<Payable>
	{
		#region Private Properties

        private int _invoiceId;
        private int? _parentInvoiceId;
        private int _receivingAccountId;
        private string _ownerFirstName;
        private string _ownerLastName;
        private int _number;
        private int _parentInvoiceNumber;
        private double? _discount;
        private double? _totalPrice;
        private double? _amountPaid;
        private bool _isVoided;
        private DateTimeOffset? _dueDate;
        private DateTimeOffset _createdDate;
        private bool _isOpen;
        private string _pdfUrl;
        /// <summary>
        /// These helpers are assigned only in RegisterObservables, and the derived getters read
        /// their Value directly, so reading a derived property before that method runs throws a
        /// NullReferenceException.
        /// </summary>
        private ObservableAsPropertyHelper<double?> _amountUnpaid;
        private ObservableAsPropertyHelper<string> _dueDateFormatted;
        private ObservableAsPropertyHelper<string> _ownerNameFormatted;
        private ObservableAsPropertyHelper<string> _amountUnpaidFormatted;
        private ObservableAsPropertyHelper<string> _payableNumberFormatted;

		#endregion

        #region Public Properties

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
        public int ReceivingAccountId
        {
            get { return _receivingAccountId; }
            set { this.RaiseAndSetIfChanged(ref _receivingAccountId, value); }
        }
        public string OwnerFirstName
        {
            get { return _ownerFirstName; }
            set { this.RaiseAndSetIfChanged(ref _ownerFirstName, value); }
        }
        public string OwnerLastName
        {
            get { return _ownerLastName; }
            set { this.RaiseAndSetIfChanged(ref _ownerLastName, value); }
        }
        public int Number
        {
            get { return _number; }
            set { this.RaiseAndSetIfChanged(ref _number, value); }
        }
        public int ParentInvoiceNumber
        {
            get { return _parentInvoiceNumber; }
            set { this.RaiseAndSetIfChanged(ref _parentInvoiceNumber, value); }
        }      
        public double? Discount
        {
            get { return _discount; }
            set { this.RaiseAndSetIfChanged(ref _discount, value); }
        }
        public double? TotalPrice
        {
            get { return _totalPrice; }
            set { this.RaiseAndSetIfChanged(ref _totalPrice, value); }
        }        
        public double? AmountPaid
        {
            get { return _amountPaid; }
            set { this.RaiseAndSetIfChanged(ref _amountPaid, value); }
        }
        public bool IsVoided
        {
            get { return _isVoided; }
            set { this.RaiseAndSetIfChanged(ref _isVoided, value); }
        }
        public DateTimeOffset? DueDate
        {
            get { return _dueDate; }
            set { this.RaiseAndSetIfChanged(ref _dueDate, value); }
        }
        public DateTimeOffset CreatedDate
        {
            get { return _createdDate; }
            set { this.RaiseAndSetIfChanged(ref _createdDate, value); }
        }
        public bool IsOpen
        {
            get { return _isOpen; }
            set { this.RaiseAndSetIfChanged(ref _isOpen, value); }
        }
        public string PdfUrl
        {
            get { return _pdfUrl; }
            set { this.RaiseAndSetIfChanged(ref _pdfUrl, value); }
        }
        public double? AmountUnpaid
        {
            get { return _amountUnpaid.Value; }
        }
        public string DueDateFormatted
        {
            get { return _dueDateFormatted.Value; }
        }
        public string OwnerNameFormatted
        {
            get { return _ownerNameFormatted.Value; }
        }
        public string AmountUnpaidFormatted
        {
            get { return _amountUnpaidFormatted.Value; }
        }
        public string PayableNumberFormatted
        {
            get { return _payableNumberFormatted.Value; }
        }

        #region Commands

        /// <summary>
        /// Set in RegisterObservables together with the derived helpers, so it stays null until
        /// that method has run.
        /// </summary>
        public ReactiveCommand<Payable> ViewPayableCommand { get; private set; }


        #endregion

        #endregion

        /// <summary>
        /// The constructor does nothing itself; all reactive wiring is in the RegisterObservables
        /// override.
        /// </summary>
        public Payable()
        {
        }

        protected override void RegisterObservables()
        {
            // Joins the two numbers with a spaced dash, so Number 12 and ParentInvoiceNumber 3
            // give "12 - 3", and ParentInvoiceNumber shows as 0 when it was never set.
            _payableNumberFormatted = this
                .WhenAnyValue(x => x.Number, x => x.ParentInvoiceNumber)
                .Select(args => $"{args.Item1} - {args.Item2}")
                .ToProperty(this, vm => vm.PayableNumberFormatted);

            // This must be assigned before _amountUnpaidFormatted, because that pipeline reads
            // AmountUnpaid, and through it this helper, as soon as it subscribes.
            _amountUnpaid = this
                .WhenAnyValue(x => x.TotalPrice, x => x.AmountPaid)
                .Select(_ =>
                {
                    double? due = this.TotalPrice;
					// A missing payment counts as zero, so paid always has a value and the result
					// is null only when TotalPrice is null; for example, TotalPrice 100 with
					// AmountPaid null gives 100, and 100 with 40 gives 60.
					double? paid = AmountPaid.HasValue ? AmountPaid : 0.0;
					return due.HasValue && paid.HasValue ? due - paid : null;
                })
                .ToProperty(this, vm => vm.AmountUnpaid);

			// string.Format renders a null argument as an empty string, so a missing last name
			// "Ann" plus null yields "Ann " with a trailing space rather than throwing.
			_ownerNameFormatted = this
				.WhenAnyValue(x => x.OwnerFirstName, x => x.OwnerLastName)
				.Select(args => string.Format("{0} {1}", args.Item1, args.Item2))
				.ToProperty(this, vm => vm.OwnerNameFormatted);

			// The offset is converted to the device's local time before formatting. In a custom
			// format the slash stands for the current culture's date separator, and a missing due
			// date shows "Due --".
			_dueDateFormatted = this
				.WhenAnyValue(x => x.DueDate)
				.Select(_ => string.Format("Due {0}", DueDate.HasValue ? DueDate.Value.ToLocalTime().ToString("MM/dd/yyyy") : "--"))
				.ToProperty(this, vm => vm.DueDateFormatted);

			// This depends on the derived AmountUnpaid, so it updates whenever TotalPrice or
			// AmountPaid changes. "C2" uses the current culture's currency format, so 60 shows as
			// "$60.00" under en-US.
			_amountUnpaidFormatted = this
				.WhenAnyValue(x => x.AmountUnpaid)
				.Select(_ => AmountUnpaid.HasValue ? AmountUnpaid.Value.ToString("C2") : "--")
				.ToProperty(this, vm => vm.AmountUnpaidFormatted);

            // The command completes straight away with this instance as its result, so anything
            // subscribed to the command receives the chosen payable.
            ViewPayableCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                return Task.FromResult(this);
            });
        }


		#region Overrides

		/// <summary>
		/// Returns an empty string, so this view model supplies no title text.
		/// </summary>
		public override string Title
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns null, so this view model supplies no validation rules of its own.
		/// </summary>
		public override AbstractValidator<Payable> Validator
		{
			get
			{
				return null;
			}
		}

		#endregion
	}
}
