/*
 * View model for listing and adding notes on one invoice. The constructor stores the invoice id,
 * number and navigation flags, Initialize creates the note list, and RegisterObservables builds
 * the commands. LoadCommand fetches the invoice's notes and replaces the list contents newest
 * first. AddInvoiceNoteCommand rejects blank text, builds a note whose type and wording depend on
 * BackNavigates, saves it, reloads the list and then runs NavigateBackCommand. LoadNotes writes
 * into InvoiceNotes, so it relies on Initialize having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Values;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class Notes : ViewModelBase<Notes>
    {
        /// <summary>
        /// Backing field for Internal; the constructor sets it to true, so new notes are internal
        /// unless a caller changes it.
        /// </summary>
        private bool _internal;

        public bool FromEstimate { get; set; }

        private PopType _popType;

        public PopType PopType
        {
            get { return _popType; }
            set { this.RaiseAndSetIfChanged(ref _popType, value); }
        }

        private string _invoiceNote;

        public string InvoiceNote
        {
            get { return _invoiceNote; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNote, value); }
        }

        private int _invoiceId;

        public int InvoiceId
        {
            get { return _invoiceId; }
            set { this.RaiseAndSetIfChanged(ref _invoiceId, value); }
        }

        private int _invoiceNumber;
        public int InvoiceNumber
        {
            get { return _invoiceNumber; }
            set { this.RaiseAndSetIfChanged(ref _invoiceNumber, value); }
        }

        public bool Internal
        {
            get { return _internal; }
            set { this.RaiseAndSetIfChanged(ref _internal, value); }
        }
        
        private bool _backNavigates;

        public bool BackNavigates
        {
            get { return _backNavigates; }
            set { this.RaiseAndSetIfChanged(ref _backNavigates, value); }
        }
        
        public override string Title
        {
            get { return "Invoice Notes"; }
        }

        public override AbstractValidator<Notes> Validator
        {
            // No validator is supplied; the add command checks for blank note text itself.
            get { return null; }
        }
        
        public ReactiveList<Note> InvoiceNotes { get; private set; }

        public ReactiveCommand<Unit> AddInvoiceNoteCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        /// <summary>
        /// PopType defaults to ReturnToPrevious when the caller omits it.
        /// </summary>
        public Notes(int invoiceId, int invoiceNumber, bool backNavigates, bool fromEstimate, PopType popType = PopType.ReturnToPrevious)
        {
            InvoiceId = invoiceId;
            InvoiceNumber = invoiceNumber;
            BackNavigates = backNavigates;
            PopType = popType;
            FromEstimate = fromEstimate;
            Internal = true;
        }

        protected override void Initialize()
        {
            InvoiceNotes = new ReactiveList<Note>();
        }

        protected override void RegisterObservables()
        {
            // Completes at once with Unit and has no side effects here, so any navigation depends
            // on what observes this command.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));

            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadNotes());

            AddInvoiceNoteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // The finally block clears IsLoading on every exit path, including the early
                // return for blank text and any exception from the save.
                IsLoading = true;
                try
                {
                    // Null, empty or whitespace-only text raises a user error and returns without
                    // calling the repository.
                    if (string.IsNullOrWhiteSpace(InvoiceNote))
                    {
                        await UserError.Throw(Strings.Notes_NoNoteWarning);
                        return await Observable.Return(Unit.Default);
                    }

                    // BackNavigates chooses the note type: true gives Invoice, false gives
                    // InvoiceVoid.
                    var noteType = BackNavigates ? NoteType.Invoice : NoteType.InvoiceVoid;

                    // Void notes get a prefix; for example, invoice number 1042 with the note
                    // "Customer cancelled" becomes "Invoice #1042 voided. Customer cancelled".
                    var value = noteType == NoteType.InvoiceVoid
                        ? string.Format("Invoice #{0} voided. {1}", InvoiceNumber, InvoiceNote)
                        : InvoiceNote;

                    var noteModel = new Note
                    {
                        EntityId = InvoiceId,
                        NoteType = noteType,
                        Value = value,
                        Internal = Internal
                    };

                    // A null response is treated as a failed save.
                    var response = await ValroNixRepository.Current.SaveNoteAsync(InvoiceId, noteModel, CancellationToken);

                    if (response != null)
                    {
                        // The list is reloaded before NavigateBackCommand runs, so it already
                        // holds the saved note.
                        await LoadNotes();
                        NavigateBackCommand.Execute(null);
                    }
                    else
                    {
                        await UserError.Throw(Strings.EstimateNotes_AddError);
                    }

                    return await Observable.Return(Unit.Default);
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // An AuthenticationException thrown by the add command is turned into a user error
            // with the authentication failure title and message.
            AddInvoiceNoteCommand.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle,
               Strings.Exception_AuthenticationFailure);
        }

        private async Task LoadNotes()
        {
            // Requests notes of type Invoice for this invoice, passing InvoiceId as both the first
            // and third arguments.
            IEnumerable<Note> notesModels = await ValroNixRepository.Current.LoadNotesAsync(InvoiceId, NoteType.Invoice, InvoiceId, CancellationToken);

            // Suppressing notifications batches the Clear and AddRange, so observers see one reset
            // rather than one change per note.
            using (InvoiceNotes.SuppressChangeNotifications())
            {
                InvoiceNotes.Clear();
                // Sorts by TakenDate descending, so the newest note comes first.
                InvoiceNotes.AddRange(notesModels.OrderByDescending(x => x.TakenDate));
            }
        }
    }
}
