/*
 * Records a partial payment against one invoice, optionally with a note. LoadCommand fetches the
 * invoice and its notes at the same time. The amount text the user types is parsed into
 * SplitPaymentAmount, which combines with the invoice's unpaid amount to give RemainingBalance and
 * its currency strings. SaveCommand saves the note first unless IgnoreNote is set, then posts the
 * payment, and fires NavigateBackCommand only when every step succeeded. SaveAsync and its inner
 * save methods all raise IsSaving, so IsSaving keeps a counter.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Values;
using ValroNix.Models;
using FluentValidation;
using ReactiveUI;
using System;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
	public class SplitPayment : ViewModelBase<SplitPayment>
	{
		private int _invoiceId;
		private Invoice _invoice;
		private Note _invoiceNote;
		private string _splitPaymentAmountField;
		private double? _openingBalance;
		private DateTimeOffset _paymentDate;
		private string _paymentDateField;
		/// <summary>
		/// Counts nested save calls. SaveAsync takes it to 1 and SaveInvoiceNoteAsync to 2; that
		/// method's finally drops it back to 1, so IsSaving stays true until SaveAsync's own
		/// finally brings it to 0.
		/// </summary>
		private int _isSaving;
		private bool _ignoreNote;

		private ObservableAsPropertyHelper<double> _splitPaymentAmount;
		private ObservableAsPropertyHelper<string> _openingBalanceFormatted;
		private ObservableAsPropertyHelper<double> _remainingBalance;
		private ObservableAsPropertyHelper<string> _remainingBalanceFormatted;

		public int InvoiceId { 
			get { return _invoiceId; } 
			set { this.RaiseAndSetIfChanged(ref _invoiceId, value); }
		}
		public Invoice Invoice { 
			get { return _invoice; } 
			set { this.RaiseAndSetIfChanged(ref _invoice, value); } 
		}
		public Note InvoiceNote 
		{ 
			get { return _invoiceNote; } 
			set { this.RaiseAndSetIfChanged(ref _invoiceNote, value); } 
		}
		public string SplitPaymentAmountField 
		{ 
			get { return _splitPaymentAmountField; } 
			set { this.RaiseAndSetIfChanged(ref _splitPaymentAmountField, value); } 
		}
		public double? OpeningBalance 
		{ 
			get { return _openingBalance; }
			set { this.RaiseAndSetIfChanged(ref _openingBalance, value); }
		}
		public DateTimeOffset PaymentDate 
		{ 
			get { return _paymentDate; } 
			set { this.RaiseAndSetIfChanged(ref _paymentDate, value); } 
		}
		public string PaymentDateField 
		{ 
			get {	return _paymentDateField; }
			set { this.RaiseAndSetIfChanged(ref _paymentDateField, value); }
		}
		public bool IsSaving {
			get {  return _isSaving > 0; }
			// True adds one and false subtracts one, but the count never goes below zero, so an
			// unmatched false leaves it at 0.
			set { this.RaiseAndSetIfChanged (ref _isSaving, _isSaving + (value ? 1 : _isSaving > 0 ? -1 : 0)); }
		}
		public bool IgnoreNote 
		{ 
			get { return _ignoreNote; } 
			set { this.RaiseAndSetIfChanged(ref _ignoreNote, value); } 
		}
		public ReactiveList<Note> InvoiceNotes { get; private set; }

		public override string Title 
		{
			get { return "Split Payment"; }
		}
			
		public override AbstractValidator<SplitPayment> Validator
		{
			get { return null; }
		}

		public double SplitPaymentAmount 
		{
			get { return _splitPaymentAmount.Value; } 
		}

		public string OpeningBalanceFormatted
		{
			get { return _openingBalanceFormatted.Value; }
		}

		public double RemainingBalance
		{
			get { return _remainingBalance.Value; }
		}

		public string RemainingBalanceFormatted
		{
			get { return _remainingBalanceFormatted.Value; }
		}

		public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
		public ReactiveCommand<Unit> DisplayEmptyNoteDialog { get; private set; }
		public ReactiveCommand<bool> LoadCommand  { get; private set; }
		public ReactiveCommand<bool> SaveCommand  { get; private set; }

		public SplitPayment(int invoiceId)
		{
			InvoiceId = invoiceId;
		}

		protected override void Initialize()
		{
			Invoice = new Invoice();
			InvoiceNote = new Note{ NoteType = NoteType.Invoice };
			InvoiceNotes = new ReactiveList<Note>();
			PaymentDate = DateTimeOffset.Now;
		}

		protected override void RegisterObservables()
		{
			// These two commands do no work themselves; they only emit Unit as signals that
			// SaveAsync and SaveInvoiceNoteAsync fire.
			NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			DisplayEmptyNoteDialog = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

			LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
			SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await SaveAsync());

			this.WhenAnyValue(x => x.SplitPaymentAmountField)
				.Select(x => 
					{
						// A null parse result falls back to 0, so an empty field gives a
						// SplitPaymentAmount of 0 rather than null.
						return SplitPaymentAmountField.ParseNullable<double>(double.TryParse) ?? 0;
					})
					.ToProperty(this, vm => vm.SplitPaymentAmount, out _splitPaymentAmount);

			// Invoice.AmountUnpaid is watched too, so replacing Invoice after a load or a payment
			// recomputes the balance. With 100 unpaid and "40" typed, this gives 60; with no
			// unpaid amount, "40" gives -40.
			this.WhenAnyValue(x => x.SplitPaymentAmount, x => x.Invoice.AmountUnpaid)
				.Select(x => 
				{
					if(Invoice.AmountUnpaid.HasValue)
						return Invoice.AmountUnpaid.Value - SplitPaymentAmount;
					return -SplitPaymentAmount;
				})
				.ToProperty(this, vm => vm.RemainingBalance, out _remainingBalance);

			// A null unpaid amount is shown as zero in currency format; "C" uses the current
			// culture.
			this.WhenAnyValue(x => x.Invoice.AmountUnpaid)
				.Select(totalPrice => totalPrice == null ? 0D.ToString("C") : totalPrice.Value.ToString("C"))
					.ToProperty(this, vm => vm.OpeningBalanceFormatted, out _openingBalanceFormatted, null);

			this.WhenAnyValue(x => x.RemainingBalance)
				.Select(totalPrice => RemainingBalance.ToString("C"))
					.ToProperty(this, vm => vm.RemainingBalanceFormatted, out _remainingBalanceFormatted, null);
							
			// Keeps the pending note's EntityId equal to InvoiceId; the Where filter skips this
			// while InvoiceNote is null.
			this.WhenAnyValue (x => x.InvoiceId)
					.Where (x => InvoiceNote != null)
					.Subscribe (entityId => InvoiceNote.EntityId = entityId);
		}
							
		protected async Task<bool> LoadAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			try
			{
				IsLoading = true;
				// Both loads run at the same time and each applies its own data, so if one fails
				// the other's results still stay in place. The result is the AND of the two flags.
				var data = await Task.WhenAll(LoadInvoiceAsync(cancellationToken), LoadInvoiceNotesAsync(cancellationToken));

				bool success = true;

				foreach (var task in data)
				{
					success &= task;
				}

				return success; 
			}
			finally
			{
				IsLoading = false;
			}
		}

		protected async Task<bool> SaveAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			try
			{
				IsSaving = true;

				var success = true;
				// The payment is posted only after the note has saved; an empty note or a failed
				// note save stops the whole save.
				if(IgnoreNote)
					success = await SaveInvoicePaymentAsync(cancellationToken);
				else
				{
					success = await SaveInvoiceNoteAsync (cancellationToken);

					if(success)
						success = await SaveInvoicePaymentAsync(cancellationToken);
				}

				// On failure the user stays on this screen with their input intact.
				if(success)
					NavigateBackCommand.Execute(null);

				return success;
			}
			finally{
				IsSaving = false;
			}
		}

		protected async Task<bool> LoadInvoiceAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			try {
				IsLoading = true;

				var invoice = await ValroNixRepository.Current.LoadInvoice(InvoiceId, cancellationToken);

				// Leaves the current Invoice in place, which is the empty one from Initialize if
				// no load has succeeded.
				if (invoice == null)
					return false;

				Invoice = invoice;
				// Snapshot taken at load time. Unlike OpeningBalanceFormatted, it does not change
				// when a payment replaces Invoice.
				OpeningBalance = Invoice.AmountUnpaid;

				return true;
			} finally {
				IsLoading = false;
			}
		}

		protected async Task<bool> LoadInvoiceNotesAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			try {
				IsLoading = true;

				var notes = await ValroNixRepository.Current.LoadNotesAsync(InvoiceId, NoteType.Invoice, InvoiceId, cancellationToken);

				if (notes == null)
					return false;

				// Suppressing notifications makes Clear and AddRange raise a single reset instead
				// of one change per note. The notes are listed newest TakenDate first.
				using (InvoiceNotes.SuppressChangeNotifications()) {
					InvoiceNotes.Clear ();
					InvoiceNotes.AddRange (notes.OrderByDescending (x => 
						{ 
							return x.TakenDate; 
						}));
				}

				return true;
			} finally {
				IsLoading = false;
			}
		}

		protected async Task<bool> SaveInvoicePaymentAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			try {
				IsSaving = true;

				var invoice = await ValroNixRepository.Current.PayInvoiceInPart(InvoiceId, SplitPaymentAmount, PaymentDate, cancellationToken);

				// A null invoice or a non-positive InvoiceId counts as failure; the user error is
				// awaited before returning false.
				if (invoice == null || invoice.InvoiceId <= 0) {
					await UserError.Throw(new UserError ("Failed to split payment"));
					return false;
				}

				// The returned invoice carries the new unpaid amount, which flows into
				// RemainingBalance and OpeningBalanceFormatted.
				Invoice = invoice;

				return true;
				} finally {
				IsSaving = false;
			}
		}

		protected async Task<bool> SaveInvoiceNoteAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			try {
				IsSaving = true;

				// A null or empty note raises the empty-note signal and aborts before anything is
				// sent.
				if (string.IsNullOrEmpty (InvoiceNote.Value)) {
					DisplayEmptyNoteDialog.Execute (null);
					return false;
				}

				var note = await ValroNixRepository.Current.SaveNoteAsync (InvoiceId, InvoiceNote, cancellationToken);

				if (note == null || note.NoteId <= 0) {
					await UserError.Throw (Strings.EstimateNotes_AddError);
					return false;
				}

				// The saved note replaces InvoiceNote and goes in at index 0 to keep the list
				// newest-first.
				InvoiceNote = note;

				//Add note to the invoice notes list.
				InvoiceNotes.Insert (0, note);

				return true;
			} finally {
				IsSaving = false;
			}
		}
	}
}
