/*
 * Holds one invoice row: raw invoice fields plus derived display values for discount, amount
 * unpaid, lateness and the invoice number. RegisterObservables must run before the Display
 * properties or IsLate are read, because it creates the ObservableAsPropertyHelper fields behind
 * them. Each of the three commands ignores its parameter and returns this row's Id, so a parent
 * list can merge the commands and learn which invoice was acted on.
 */
using System;
using EightBot.BigBang.ViewModel;
using ReactiveUI;
using System.Reactive.Linq;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Vehicles;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
	public class InvoiceSummary
		: ViewModelBase<InvoiceSummary>
	{
		int _id;
		int? _parentId;
		int _accountId;
		int? _payingAccountId;
		int? _contactId;
		int? _quoteId;
		int? _estimateId;
		int _number;
		int? _parentNumber;
		/// <summary>
		/// Treated as a fraction when displayed: 0.15 becomes 15% under the P0 format.
		/// </summary>
		double? _discount;
		double? _totalPrice;
		double? _netTotalPrice;
		/// <summary>
		/// This, not TotalPrice, is the source of DisplayTotalPrice.
		/// </summary>
		double? _amountUnpaid;
		bool _isPaid;
		DateTimeOffset? _dueDate;
		DateTimeOffset? _sentDate;
		/// <summary>
		/// Flipped by AcceptCommand each time it runs.
		/// </summary>
		bool _isSelected;
		string _contactCompanyName;
		bool _isTotalPriceOverridden;

		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _id, value);
			}
		}

		public int? ParentId
		{
			get
			{
				return _parentId;
			}
			set
			{
                this.RaiseAndSetIfChanged(ref _parentId, value);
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

		public int? PayingAccountId
		{
			get
			{
				return _payingAccountId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _payingAccountId, value);
			}
		}

		public int? ContactId
		{
			get
			{
				return _contactId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _contactId, value);
			}
		}

		public int? QuoteId
		{
			get
			{
				return _quoteId;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _quoteId, value);
			}
		}

		public int? EstimateId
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

		public int Number
		{
			get
			{
				return _number;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _number, value);
			}
		}

		public int? ParentNumber
		{
			get
			{
				return _parentNumber;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _parentNumber, value);
			}
		}

		public double? Discount
		{
			get
			{
				return _discount;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _discount, value);
			}
		}

		public double? TotalPrice
		{
			get
			{
				return _totalPrice;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _totalPrice, value);
			}
		}

		public double? NetTotalPrice
		{
			get
			{
				return _netTotalPrice;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _netTotalPrice, value);
			}
		}

		public double? AmountUnpaid
		{
			get
			{
				return _amountUnpaid;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _amountUnpaid, value);
			}
		}

		public bool IsPaid
		{
			get
			{
				return _isPaid;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isPaid, value);
			}
		}

		public DateTimeOffset? DueDate
		{
			get
			{
				return _dueDate;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _dueDate, value);
			}
		}

		public DateTimeOffset? SentDate
		{
			get
			{
				return _sentDate;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _sentDate, value);
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isSelected, value);
			}
		}

		public string ContactCompanyName
		{
			get
			{
				return _contactCompanyName;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _contactCompanyName, value);
			}
		}

		public bool IsTotalPriceOverridden
		{
			get
			{
				return _isTotalPriceOverridden;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isTotalPriceOverridden, value);
			}
		}

		/// <summary>
		/// Created empty in Initialize.
		/// </summary>
		public ReactiveList<Vehicle> Vehicles
		{
			get;
			private set;
		}

		/// <summary>
		/// Like the other Display getters and IsLate, this dereferences its helper field, which is
		/// null until RegisterObservables has assigned it.
		/// </summary>
		public string DisplayDiscount
		{
			get
			{
				return _displayDiscount.Value;
			}
		}

		public bool IsLate
		{
			get
			{
				return _isLate.Value;
			}
		}

		public string DisplayTotalPrice
		{
			get
			{
				return _displayTotalPrice.Value;
			}
		}

		public string DisplayNumber
		{
			get
			{
				return _displayNumber.Value;
			}
		}

		public override string Title
		{
			get
			{
				return "Invoice Summary";
			}
		}

		public override AbstractValidator<InvoiceSummary> Validator
		{
			get
			{
				return null;
			}
		}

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

		public ReactiveCommand<int> ViewInvoiceCommand
		{
			get;
			private set;
		}

		public InvoiceSummary()
		{
		}

		protected override void Initialize()
		{
			Vehicles = new ReactiveList<Vehicle>();
		}

		protected override void RegisterObservables()
		{
			// Toggles the selection and returns Id, so a second run deselects the row again.
			AcceptCommand = ReactiveCommand.CreateAsyncTask<int>(_ =>
			{
				IsSelected = !IsSelected;

				return System.Threading.Tasks.Task.FromResult(Id);
			});

			// InvoiceList merges this command into its own DeleteInvoiceCommand.
			DeleteCommand = ReactiveCommand.CreateAsyncTask<int>(_ =>
			{
				return System.Threading.Tasks.Task.FromResult(Id);
			});

			ViewInvoiceCommand = ReactiveCommand.CreateAsyncTask<int>(_ =>
			{
				return System.Threading.Tasks.Task.FromResult(Id);
			});

			// Null shows "--"; otherwise percent with no decimals, e.g. 0.075 is rounded to 8%.
			this.WhenAnyValue(vm => vm.Discount, discount =>
			{
				if (!discount.HasValue)
					return "--";

				return discount.Value.ToString("P0");
			})
			.ToProperty(this, vm => vm.DisplayDiscount, out _displayDiscount);

			// Formats the unpaid amount as currency, e.g. 250 gives "$250.00" under en-US, and
			// null gives "--".
			this.WhenAnyValue(vm => vm.AmountUnpaid, price =>
			{
				if (!price.HasValue)
					return "--";

				return price.Value.ToString("C2");
			})
			.ToProperty(this, vm => vm.DisplayTotalPrice, out _displayTotalPrice);

			// Recomputed only when DueDate changes, not as the clock moves past the due date; it
			// starts as false.
			this.WhenAnyValue(vm => vm.DueDate, dueDate => dueDate.HasValue && DateTimeOffset.Now > dueDate.Value)
				.ToProperty(this, vm => vm.IsLate, out _isLate, false);

			// ParentNumber 12 with Number 3 gives "12-3"; with no parent it gives "3".
			this.WhenAnyValue(vm => vm.Number, v => v.ParentNumber, (n, pn) =>
			{
				return pn.HasValue ? string.Format("{0}-{1}", pn.Value, n) : n.ToString();
			})
			.ToProperty(this, vm => vm.DisplayNumber, out _displayNumber);
		}

		/// <summary>
		/// Assigned through the out arguments in RegisterObservables.
		/// </summary>
		ObservableAsPropertyHelper<string> _displayDiscount;
		ObservableAsPropertyHelper<bool> _isLate;
		ObservableAsPropertyHelper<string> _displayTotalPrice;
		ObservableAsPropertyHelper<string> _displayNumber;
	}
}
