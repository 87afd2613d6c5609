/*
 * Loads one invoice by id together with the subscription access and the current account role, then
 * exposes the invoice, its PDF bytes and formatted dates, prices and title as bindable properties.
 * Button enabled and highlighted flags are recomputed reactively whenever Invoice, AccountRole,
 * SubscriptionAccessCommission or IsLoading changes. Most commands emit a value for subscribers to
 * act on, and the user-facing commands simply execute those. The pay-in-full, void and mark-sent
 * commands call the repository and raise a UserError when it reports failure. Nothing
 * invoice-related is populated until LoadCommand has run, so those properties keep their initial
 * values before then.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Maps.ViewModelToModel.Accounting;
using ValroNix.MobileCore.Values;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
	public class InvoiceDetails : ViewModelBase<InvoiceDetails>
	{
		#region Private properties

		bool _isVoiding;
		bool _isEnabledNotes;
		bool _isEnabledVoid;
		bool _isNavigateToEstimateEnabled;
		bool _isEnabledSplitPayment;
		bool _isEnabledCommissions;
		bool _isEnabledPaidInFull;
		bool _isEnabledSendInvoice;
		bool _isHighlightedVoid;
		bool _isHighlightedSplitPayment;
		bool _isHighlightedResendInvoice;
		bool _isHighlightedCommissions;
		int _invoiceId;
		Invoice _invoice;
		/// <summary>
		/// Backing store for InvoiceReport: the PDF fetched during the main load.
		/// </summary>
		byte[] _invoiceData;
		/// <summary>
		/// Backing store for PrintableInvoiceReport, which is filled only by
		/// LoadPrintableInvoiceReportCommand.
		/// </summary>
		byte[] _tempInvoiceData;
		bool _noInvoiceReportFound;
		bool _invoiceReportHasLoaded;
		bool _isLate;
		AccountRoleType _accountRole;
		bool _subscriptionAccessCommission;
		bool _backNavigates;
		bool _includePhotosInPdf;
		#endregion

		#region Public properties

		/// <summary>
		/// Plain auto-property set from the constructor argument; changing it raises no change
		/// notification.
		/// </summary>
		public bool FromEstimate
		{
			get;
			set;
		}

		/// <summary>
		/// Becomes true only after a successful void, just before the notes screen is requested.
		/// </summary>
		public bool IsVoiding
		{
			get { return _isVoiding; }
			set { this.RaiseAndSetIfChanged(ref _isVoiding, value); }
		}

		public bool IsEnabledNotes
		{
			get { return _isEnabledNotes; }
			set { this.RaiseAndSetIfChanged(ref _isEnabledNotes, value); }
		}

		public bool IsEnabledVoid
		{
			get { return _isEnabledVoid; }
			set { this.RaiseAndSetIfChanged(ref _isEnabledVoid, value); }
		}

		public bool IsNavigateToEstimateEnabled
		{
			get { return _isNavigateToEstimateEnabled; }
			set { this.RaiseAndSetIfChanged(ref _isNavigateToEstimateEnabled, value); }
		}

		public bool IsEnabledSplitPayment
		{
			get { return _isEnabledSplitPayment; }
			set { this.RaiseAndSetIfChanged(ref _isEnabledSplitPayment, value); }
		}

		public bool IsEnabledCommissions
		{
			get { return _isEnabledCommissions; }
			set { this.RaiseAndSetIfChanged(ref _isEnabledCommissions, value); }
		}

		public bool IsEnabledPaidInFull
		{
			get { return _isEnabledPaidInFull; }
			set { this.RaiseAndSetIfChanged(ref _isEnabledPaidInFull, value); }
		}

		public bool IsEnabledSendInvoice
		{
			get { return _isEnabledSendInvoice; }
			set { this.RaiseAndSetIfChanged(ref _isEnabledSendInvoice, value); }
		}

		public bool IsHighlightedVoid
		{
			get { return _isHighlightedVoid; }
			set { this.RaiseAndSetIfChanged(ref _isHighlightedVoid, value); }
		}

		public bool IsHighlightedSplitPayment
		{
			get { return _isHighlightedSplitPayment; }
			set { this.RaiseAndSetIfChanged(ref _isHighlightedSplitPayment, value); }
		}

		public bool IsHighlightedResendInvoice
		{
			get { return _isHighlightedResendInvoice; }
			set { this.RaiseAndSetIfChanged(ref _isHighlightedResendInvoice, value); }
		}

		public bool IsHighlightedCommissions
		{
			get { return _isHighlightedCommissions; }
			set { this.RaiseAndSetIfChanged(ref _isHighlightedCommissions, value); }
		}

		public int InvoiceId
		{
			get { return _invoiceId; }
			set { this.RaiseAndSetIfChanged(ref _invoiceId, value); }
		}

		public Invoice Invoice
		{
			get { return _invoice; }
			set { this.RaiseAndSetIfChanged(ref _invoice, value); }
		}

		/// <summary>
		/// Bytes fetched from Invoice.PdfUrl while the invoice loads; null until that fetch returns
		/// data.
		/// </summary>
		public byte[] InvoiceReport
		{
			get { return _invoiceData; }
			set { this.RaiseAndSetIfChanged(ref _invoiceData, value); }
		}

		/// <summary>
		/// Fetched from the same Invoice.PdfUrl as InvoiceReport, but on its own request.
		/// </summary>
		public byte[] PrintableInvoiceReport
		{
			get { return _tempInvoiceData; }
			set { this.RaiseAndSetIfChanged(ref _tempInvoiceData, value); }
		}

		public bool NoInvoiceReportFound
		{
			get { return _noInvoiceReportFound; }
			set { this.RaiseAndSetIfChanged(ref _noInvoiceReportFound, value); }
		}

		public bool InvoiceReportHasLoaded
		{
			get { return _invoiceReportHasLoaded; }
			set { this.RaiseAndSetIfChanged(ref _invoiceReportHasLoaded, value); }
		}

		/// <summary>
		/// Set as a side effect of the DaysLateFormatted pipeline rather than computed on its own.
		/// </summary>
		public bool IsLate
		{
			get { return _isLate; }
			set { this.RaiseAndSetIfChanged(ref _isLate, value); }
		}

		public AccountRoleType AccountRole
		{
			get { return _accountRole; }
			set { this.RaiseAndSetIfChanged(ref _accountRole, value); }
		}

		public bool SubscriptionAccessCommission
		{
			get { return _subscriptionAccessCommission; }
			set { this.RaiseAndSetIfChanged(ref _subscriptionAccessCommission, value); }
		}

		/// <summary>
		/// True when notes are opened through NotesCommand and false when they are opened after a
		/// void, so subscribers can tell the two cases apart.
		/// </summary>
		public bool BackNavigates
		{
			get { return _backNavigates; }
			set { this.RaiseAndSetIfChanged(ref _backNavigates, value); }
		}

		public bool IncludePhotosInPdf
		{
			get { return _includePhotosInPdf; }
			set { this.RaiseAndSetIfChanged(ref _includePhotosInPdf, value); }
		}

		/// <summary>
		/// These helpers are assigned in RegisterObservables; reading any of the formatted
		/// properties before then dereferences a null field and throws.
		/// </summary>
		ObservableAsPropertyHelper<string> _sentDateFormatted;
		public string SentDateFormatted { get { return _sentDateFormatted.Value; } }

		ObservableAsPropertyHelper<string> _dueDateFormatted;
		public string DueDateFormatted { get { return _dueDateFormatted.Value; } }

		ObservableAsPropertyHelper<string> _daysLateFormatted;
		public string DaysLateFormatted { get { return _daysLateFormatted.Value; } }

		ObservableAsPropertyHelper<string> _totalPriceFormatted;
		public string TotalPriceFormatted { get { return _totalPriceFormatted.Value; } }

		ObservableAsPropertyHelper<string> _remainingPriceFormatted;
		public string RemainingPriceFormatted { get { return _remainingPriceFormatted.Value; } }
		#endregion

		#region Implementing ViewModelBase

		ObservableAsPropertyHelper<string> _title;
		public override string Title
		{
			get { return _title.Value; }
		}

		/// <summary>
		/// Returning null means this view model defines no validation rules.
		/// </summary>
		public override AbstractValidator<InvoiceDetails> Validator
		{
			get { return null; }
		}

		/// <summary>
		/// Emits true only when the invoice, subscription and account loads all succeed.
		/// </summary>
		public ReactiveCommand<bool> LoadCommand { get; private set; }

		public ReactiveCommand<bool> LoadPrintableInvoiceReportCommand { get; private set; }

		public ReactiveCommand<Unit> PaidInFullCommand { get; private set; }

		public ReactiveCommand<Unit> ShowPaidInFullCommand { get; private set; }

		public ReactiveCommand<Unit> ProcessPaidInFullCommand { get; private set; }

		public ReactiveCommand<Unit> SplitPaymentCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateToSplitPaymentCommand { get; private set; }

		public ReactiveCommand<Unit> VoidCommand { get; private set; }

		public ReactiveCommand<Unit> ShowVoidCommand { get; private set; }

		public ReactiveCommand<Unit> ProcessVoidCommand { get; private set; }

		public ReactiveCommand<Unit> MarkInvoiceSentDateCommand { get; private set; }

		public ReactiveCommand<Unit> CommissionsCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateToCommissionsCommand { get; private set; }

		public ReactiveCommand<int> NavigateToCommissionListCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateToSelectEstimateCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateToEstimateCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateToEmailCommand { get; private set; }

		public ReactiveCommand<Unit> ResendCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

		public ReactiveCommand<Unit> NotesCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateToNotesCommand { get; private set; }

		public ReactiveCommand<Unit> PrintCommand { get; private set; }

		public ReactiveCommand<Unit> NavigateToPrintCommand { get; private set; }

		public ReactiveCommand<Unit> GetPhotoToggleInfoCommand { get; private set; }

		/// <summary>
		/// Only stores the arguments; nothing is fetched until LoadCommand runs.
		/// </summary>
		public InvoiceDetails(int invoiceId, bool fromEstimate)
		{
			//initialize any variables
			InvoiceId = invoiceId;
			FromEstimate = fromEstimate;
		}

		/// <summary>
		/// Starts every action button disabled so controls do not flash on before the reactive
		/// rules run; void starts highlighted and PDFs include photos by default.
		/// </summary>
		protected override void Initialize()
		{
			//initialize any variables

			//Initial binding states set in Initialize() to eliminate visibility bouncing during ctor and on load

			IsEnabledNotes =
				IsNavigateToEstimateEnabled =
				IsEnabledSendInvoice =
				IsEnabledVoid =
				IsEnabledSplitPayment =
				IsEnabledPaidInFull =
				IsEnabledCommissions = false;
			InvoiceReportHasLoaded = false;
			IsHighlightedVoid = true;
			IncludePhotosInPdf = true;
		}



		protected override void RegisterObservables()
		{
			//create reactive commands
			LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
			// Authentication failures thrown by this command surface as a user error using the
			// shared authentication-failure title and message.
			LoadCommand
				.CatchAndThrowUserError<bool, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle,
																	   Strings.Exception_AuthenticationFailure);

			LoadPrintableInvoiceReportCommand = ReactiveCommand.CreateAsyncTask(
				async _ => await LoadPrintableInvoiceReport());

			LoadPrintableInvoiceReportCommand
				.CatchAndThrowUserError<bool, AuthenticationException>(
					Strings.Alert_LoadFailed,
					"Failed to load printable PDF. Please try again.");

			// Signal commands like this one do no work themselves and just emit Unit.Default for
			// whatever subscribes to them.
			ShowPaidInFullCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			NavigateToSplitPaymentCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			ShowVoidCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			// Echoes its parameter back as an int, so callers must pass a boxed int.
			NavigateToCommissionListCommand = ReactiveCommand
				.CreateAsyncTask(async estimateId => (int)estimateId);

			NavigateToSelectEstimateCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			NavigateToEmailCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			NavigateBackCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			NavigateToNotesCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			NavigateToEstimateCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			// Picks a target in this order: the invoice's own EstimateId if present, otherwise the
			// single entry when QuoteEstimateIds holds exactly one, otherwise the estimate picker
			// (zero or several ids). For example, no EstimateId and QuoteEstimateIds {7} emits 7.
			// With no Invoice loaded, nothing is triggered.
			NavigateToCommissionsCommand = ReactiveCommand
				.CreateAsyncTask(_ =>
				{
					if (Invoice != null)
					{
						if (Invoice.EstimateId.HasValue)
						{
							NavigateToCommissionListCommand.Execute(Invoice.EstimateId.Value);
						}
						else if (Invoice.QuoteEstimateIds.Count() == 1)
						{
							NavigateToCommissionListCommand.Execute(Invoice.QuoteEstimateIds.First());
						}
						else
						{
							NavigateToSelectEstimateCommand.Execute(null);
						}
					}
					return Task.FromResult(Unit.Default);
				});

			// The wrapper commands below start their target command without awaiting it and
			// complete immediately.
			CommissionsCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{
					NavigateToCommissionsCommand.Execute(null);
					return await Task.FromResult(Unit.Default);
				});

			PaidInFullCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{
					ShowPaidInFullCommand.Execute(null);
					return await Task.FromResult(Unit.Default);
				});

			SplitPaymentCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{
					NavigateToSplitPaymentCommand.Execute(null);
					return await Task.FromResult(Unit.Default);
				});

			VoidCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{

					ShowVoidCommand.Execute(null);
					return await Task.FromResult(Unit.Default);
				});

			ResendCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{
					NavigateToEmailCommand.Execute(null);
					return await Task.FromResult(Unit.Default);
				});

			// Can run only while IsEnabledNotes is true, because that flag is passed as the
			// canExecute observable.
			NotesCommand = ReactiveCommand
				.CreateAsyncTask(
					this.WhenAnyValue(x => x.IsEnabledNotes),
					async _ =>
					{
						BackNavigates = true;
						NavigateToNotesCommand.Execute(null);
						return await Task.FromResult(Unit.Default);
					});

			// Needs a loaded Invoice, since Invoice.InvoiceId is dereferenced. A false result from
			// the repository becomes a UserError, and IsLoading is cleared in finally either way.
			// The local Invoice object is not replaced here, so IsPaid-driven buttons only change
			// when Invoice is set again.
			ProcessPaidInFullCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{
					try
					{
						IsLoading = true;

						var success = await ValroNixRepository.Current.PayInvoiceInFull(Invoice.InvoiceId);

						if (!success)
							await UserError.Throw("Failed to pay invoice in full.");
					}
					finally
					{
						IsLoading = false;
					}
				});

			ProcessPaidInFullCommand
				.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle,
																	   Strings.Exception_AuthenticationFailure);

			// On success the flags are changed before NotesCommand's target fires, so subscribers
			// reacting to the notes request already see void and estimate navigation disabled,
			// IsVoiding true and BackNavigates false.
			ProcessVoidCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{
					try
					{
						IsLoading = true;

						var success = await ValroNixRepository.Current.VoidInvoice(Invoice.InvoiceId);
						if (success)
						{
							IsEnabledVoid = false;
							BackNavigates = false;
							IsNavigateToEstimateEnabled = false;
							IsVoiding = true;
							NavigateToNotesCommand.Execute(null);
						}
						else await UserError.Throw("Failed to void invoice");
					}
					finally
					{
						IsLoading = false;
					}
				});
			ProcessVoidCommand
				.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle,
																	   Strings.Exception_AuthenticationFailure);

			// Needs a loaded Invoice. SentDate is written onto the in-memory invoice before the
			// save, so it stays set even if the save returns null and a UserError is raised.
			MarkInvoiceSentDateCommand = ReactiveCommand
				.CreateAsyncTask(async _ =>
				{
					Invoice.SentDate = DateTimeOffset.Now;

					var saveInvoiceModel = new InvoiceToInvoiceModel().Map(Invoice);

					var newInvoice = await ValroNixRepository.Current.SaveInvoice(saveInvoiceModel, CancellationToken);
					if (newInvoice == null)
						await UserError.Throw(new UserError("Failed to set the invoices sent date."));
				});
			MarkInvoiceSentDateCommand
				.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle,
																	   Strings.Exception_AuthenticationFailure);

			// Enabled only once InvoiceReportHasLoaded is true. GetPhotoToggleInfoCommand is read
			// when the lambda runs, not when the command is created, so assigning it on the next
			// statement is enough.
			PrintCommand = ReactiveCommand
				.CreateAsyncTask(this.WhenAnyValue(x => x.InvoiceReportHasLoaded),
								 async (_) => { await GetPhotoToggleInfoCommand.ExecuteAsync(); });

			GetPhotoToggleInfoCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			NavigateToPrintCommand = ReactiveCommand
				.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));


			// Compares midnight UTC today with the due date, which is treated as UTC. For example,
			// today the 10th: due the 7th gives "3 Days Late", due the 9th gives "1 Day Late", due
			// the 10th gives "Due today", and due the 12th gives "Due in 2 Days".
			_daysLateFormatted = this.WhenAnyValue(x => x.Invoice.DueDate)
									 .Where(x => x.HasValue && x.HasValue)
									 .Select(invoiceDueDate =>
									 {
										 var dueDate = invoiceDueDate.Value;
										 //dates are saved as UTC time, but offset isnt being set, this messes up the datetimeoffsets comparisons
										 //having to use .Date because of the small time differences... we assume that the invoicedue dates are UTC.... 
										 if ((DateTimeOffset)DateTime.UtcNow.Date > dueDate)
										 {
											 IsLate = true;
											 if (((DateTimeOffset)(DateTime.UtcNow.Date) - dueDate).Days == 1)
												 return String.Format(
													 "{0} Day Late", ((DateTimeOffset)(DateTime.UtcNow.Date) - dueDate).Days);
											 else
												 return String.Format(
													 "{0} Days Late", ((DateTimeOffset)(DateTime.UtcNow.Date) - dueDate).Days);
										 }

										 else
										 {
											 if (((DateTimeOffset)(DateTime.UtcNow.Date)) == dueDate)
											 {
												 IsLate = false;
												 return "Due today";
											 }
											 else
												 return
													 $"Due in {(dueDate - ((DateTimeOffset)(DateTime.UtcNow.Date))).Days} Days";
										 }
									 })
									 .ToProperty(this, vm => vm.DaysLateFormatted);

			// Converts to local time and formats with the current culture's short date pattern
			// ("d"); null dates are skipped, so the previous text stays.
			_dueDateFormatted = this.WhenAnyValue(x => x.Invoice.DueDate)
									.Where(x => x.HasValue)
									.Select(x => x.Value.ToLocalTime().ToString("d"))
									.ToProperty(this, vm => vm.DueDateFormatted);

			_sentDateFormatted = this.WhenAnyValue(x => x.Invoice.SentDate)
									 .Where(x => x.HasValue)
									 .Select(x => x.Value.ToLocalTime().ToString("d"))
									 .ToProperty(this, vm => vm.SentDateFormatted);

			// Displays the invoice's DisplayNumber after a fixed prefix, for example "Invoice:
			// 1042".
			_title = this.WhenAnyValue(x => x.Invoice.DisplayNumber)
			             .Select(x => $"Invoice: {x}")
			             .ToProperty(this, vm => vm.Title);

			// The handler is async void inside Subscribe, so a failed account fetch is caught here
			// and shown as a user error instead of escaping it.
			this.WhenAnyValue(x => x.Invoice)
				.Where(invoice => invoice != null)
				.Subscribe(async invoice =>
				{
					try
					{
						var account = await ValroNixRepository.Current.GetUserAccountAsync();
						// Void is disabled only when the invoice has both an EstimateId and an
						// EstimateProjectId and the estimate's account differs from the user's
						// account. For example, estimate account 5 and user account 9 disables it,
						// while a missing EstimateProjectId keeps it enabled.
						IsEnabledVoid =
						(!(Invoice.EstimateId.HasValue &&
						   Invoice.EstimateProjectId.HasValue &&
						   Invoice.EstimateAccountId != account.AccountId));
					}
					catch (Exception)
					{
						await UserError.Throw("Failed to load account.");
					}
					// Reads AccountRole at the moment the invoice arrives. LoadCurrentAccountAsync
					// runs in parallel, so the role may still be at its default then; the
					// AccountRole subscription below re-evaluates it when the role arrives.
					IsEnabledNotes = AccountRole == AccountRoleType.Admin || AccountRole == AccountRoleType.Support;
					IsNavigateToEstimateEnabled = invoice.EstimateId.HasValue;
				});

			// Zero and null amounts are filtered out, so this only ever sets the highlight to
			// true, and it stays true for this instance.
			this.WhenAnyValue(x => x.Invoice.AmountPaid)
				.Where(x => x.HasValue && x.Value > 0)
				.Select(_ => true)
				.Subscribe(partialPaymentExists =>
				{
					IsHighlightedSplitPayment = partialPaymentExists;
				});

			// As with split payment, only a non-null SentDate gets through, so the resend
			// highlight is only ever switched on.
			this.WhenAnyValue(x => x.Invoice.SentDate)
				.Where(x => x.HasValue)
				.Select(_ => true)
				.Subscribe(isSent => IsHighlightedResendInvoice = isSent);

			// WhenAnyValue emits the current role on subscribe, so this first runs with the
			// default role and again when LoadCurrentAccountAsync sets it. Notes additionally
			// require a loaded invoice.
			this.WhenAnyValue(x => x.AccountRole)
				.Subscribe(
					role =>
					{
						IsEnabledSendInvoice = role == AccountRoleType.Admin || role == AccountRoleType.Support;
						IsEnabledNotes = Invoice != null && IsEnabledSendInvoice;
					});

			// Recomputed whenever any of the four values changes, including every IsLoading toggle
			// during the parallel loads. The highlight simply mirrors Invoice.HasCommissions.
			this.WhenAnyValue(x => x.SubscriptionAccessCommission, x => x.AccountRole, x => x.Invoice.HasCommissions, x => x.IsLoading)
				.Select(t =>
				{
					var subAccess = t.Item1;
					var accountRole = t.Item2;
					var hasCommissions = t.Item3;
					var isLoading = t.Item4;
					return new
					{
						Enabled = (subAccess && !isLoading && accountRole == AccountRoleType.Admin || accountRole == AccountRoleType.Support),
						IsHighighted = hasCommissions
					};
				})
				.Subscribe(buttonState =>
				{
					IsEnabledCommissions = buttonState.Enabled;
					IsHighlightedCommissions = buttonState.IsHighighted;
				});

			// Split payment and paid-in-full are enabled together for Admin or Support while the
			// invoice is unpaid. For example, Support with IsPaid false enables both, and the same
			// role with IsPaid true disables both. Results are applied on the main thread
			// scheduler.
			this.WhenAnyValue(x => x.AccountRole, x => x.Invoice.IsPaid)
				.Select(x => new { accountRole = x.Item1, isPaid = x.Item2 })
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(x =>
				{
					var isValidRole = x.accountRole == AccountRoleType.Admin || x.accountRole == AccountRoleType.Support;

					IsEnabledSplitPayment = isValidRole && (!x.isPaid);
					IsEnabledPaidInFull = isValidRole && (!x.isPaid);
				});

			// Formats with the current culture's currency format ("C"), e.g. 125.5 becomes "Total
			// Price: $125.50" under en-US. "--" is shown when the value is null and as the initial
			// value before the first emission.
			_totalPriceFormatted = this.WhenAnyValue(vm => vm.Invoice.TotalPrice)
				.Select(itp => $"Total Price: {(itp.HasValue ? itp.Value.ToString("C") : "--")}")
				.ToProperty(this, vm => vm.TotalPriceFormatted, "Total Price: --");

			// Same format as the total, applied to Invoice.AmountUnpaid.
			_remainingPriceFormatted = this.WhenAnyValue(vm => vm.Invoice.AmountUnpaid)
				.Select(iau => $"Remaining Price: {(iau.HasValue ? iau.Value.ToString("C") : "--")}")
				.ToProperty(this, vm => vm.RemainingPriceFormatted, "Remaining Price: --");
		}

		/// <summary>
		/// Runs the three loads concurrently through Task.WhenAll. Only an invoice-load failure
		/// raises a UserError, but the result is true only when all three report success. An
		/// exception from any load is rethrown from the await after all three finish.
		/// </summary>
		protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default (CancellationToken))
		{
			try
			{
				IsLoading = true;

				bool[] results = await Task.WhenAll(
					LoadInvoiceAsync(cancellationToken),
					LoadSubscriptionsAsync(cancellationToken),
					LoadCurrentAccountAsync()
				);

				if (!results[0])
				{
					await UserError.Throw("Failed to load invoice.");
				}

				return results[0] && results[1] && results[2];
			}
			finally
			{
				IsLoading = false;
			}


		}

		/// <summary>
		/// Setting AccountRole drives the role-based button subscriptions; the method either
		/// returns true or lets a repository exception propagate.
		/// </summary>
		protected async Task<bool> LoadCurrentAccountAsync()
		{
			try
			{
				IsLoading = true;

				var accountModel = await ValroNixRepository.Current.GetCurrentAccountAsync();
				AccountRole = accountModel.AccountRole;

				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}

		/// <summary>
		/// Invoice is assigned before the PDF is requested, so invoice-bound properties update even
		/// if the PDF then comes back null. That case still returns false, and LoadAsync reports it
		/// as a failed invoice load.
		/// </summary>
		protected async Task<bool> LoadInvoiceAsync(CancellationToken cancellationToken = default (CancellationToken))
		{
			try
			{
				IsLoading = true;

				var invoice = await ValroNixRepository.Current.LoadInvoice(InvoiceId, cancellationToken);

				if (invoice == null)
					return false;

				Invoice = invoice;

				var invoiceData = await ValroNixRepository.Current.GetInvoicePdf(Invoice.PdfUrl);

				if (invoiceData == null)
					return false;
				// These three assignments run only after a non-null PDF, leaving the report marked
				// as loaded, which is what enables PrintCommand.
				InvoiceReport = invoiceData;
				NoInvoiceReportFound = invoiceData == null;
				InvoiceReportHasLoaded = !NoInvoiceReportFound;
				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}

		/// <summary>
		/// Needs a loaded Invoice, since Invoice.PdfUrl is dereferenced; returns false when the
		/// repository yields no bytes and leaves PrintableInvoiceReport unchanged.
		/// </summary>
		public async Task<bool> LoadPrintableInvoiceReport(CancellationToken cancellationToken = default (CancellationToken))
		{
			try
			{
				IsLoading = true;
				var invoiceData = await ValroNixRepository.Current.GetInvoicePdf(Invoice.PdfUrl);

				if (invoiceData == null)
					return false;
				PrintableInvoiceReport = invoiceData;

				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}

		/// <summary>
		/// The TechAssignments access flag is stored as SubscriptionAccessCommission, which is one
		/// of the inputs to the commissions button state.
		/// </summary>
		protected async Task<bool> LoadSubscriptionsAsync(CancellationToken cancellationToken = default (CancellationToken))
		{
			try
			{
				IsLoading = true;
				var access = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.TechAssignments);
				SubscriptionAccessCommission = access;
				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}

		#endregion

	}
}
