/*
 * Drives a screen that emails an estimate, an export work file, an invoice or a quote to contacts
 * picked from SelectedContacts. The constructor chosen fixes EmailType, and EmailType selects the
 * NoteType, the Title, whether contacts can be added, and which repository call SendEmailCommand
 * makes. After a successful send, the view model moves on by executing NavigateBackCommand, or
 * ShouldLockEstimateCommand for an unlocked estimate. Those two commands only yield Unit, so the
 * real navigation or lock prompt comes from whatever subscribes to them.
 * ToggleEstimateLockedCommand flips the estimate's lock through the repository and navigates back
 * only when that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EightBot.BigBang.ViewModel;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.Models.Enums;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.ViewModels.Contacts;
using Acr.UserDialogs;
using ReactiveUI;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Values;
using System.Reactive;
using Strings = ValroNix.MobileCore.Values.Strings;
using EightBot.BigBang;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;
using FluentValidation;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class EmailEstimateContainer : ViewModelBase<EmailEstimateContainer>
    {
        /// <summary>
        /// Set only by the export constructor; in every other instance it keeps the enum's default
        /// value and is read only on the Export branch of the send.
        /// </summary>
        private readonly EstimateMileRoExportType _exportType;
        private int _estimateId;
        /// <summary>
        /// Backs EstimateIds for the multi-estimate constructor; the other constructors leave it
        /// null until the getter first reads it.
        /// </summary>
        private IEnumerable<int> _invoiceEstimateIds;
        private int _containerId;
        private bool _displaySearchBar;
        private string _searchBarFilter;
        private bool _estimateIsLocked;
        private EmailType _emailType;
        private NoteType _noteType;

        public bool AddEmailEnabled
        {
            // Export mail goes only to the contacts offered, so adding new email addresses is
            // switched off for that type alone.
            get { return this._emailType != EmailType.Export; }
        }

        public int EstimateId { get { return _estimateId; } set { this.RaiseAndSetIfChanged(ref _estimateId, value); } }

        public IEnumerable<int> EstimateIds
        {
            // The getter lazily stores an empty list, so callers never see null even when a
            // single-estimate constructor was used.
            get { return this._invoiceEstimateIds ?? (this._invoiceEstimateIds = new List<int>()); }
            set { this.RaiseAndSetIfChanged(ref _invoiceEstimateIds, value); }
        }

        public int ContainerId
        {
            get { return _containerId; }
            set { this.RaiseAndSetIfChanged(ref _containerId, value); }
        }

        public bool DisplaySearchBar { get { return this._displaySearchBar; } set { this.RaiseAndSetIfChanged(ref this._displaySearchBar, value); } }
        public string SearchBarFilter { get { return this._searchBarFilter; } set { this.RaiseAndSetIfChanged(ref this._searchBarFilter, value); } }
        public bool EstimateIsLocked { get { return _estimateIsLocked; } set { this.RaiseAndSetIfChanged(ref _estimateIsLocked, value); } }
        public EmailType EmailType { get { return _emailType; } set { this.RaiseAndSetIfChanged(ref _emailType, value); } }
        public NoteType NoteType { get { return _noteType; } set { this.RaiseAndSetIfChanged(ref _noteType, value); } }
        public ReactiveList<SelectableContact> SelectedContacts { get; private set; }

        public int PagePopCount { get { return _pagePopCount; } set { this.RaiseAndSetIfChanged(ref _pagePopCount, value); } }

        public override string Title
        {
            get
            {
                // Only Export gets its own title; Estimate, Invoice and Quote all share the
                // estimate email title.
                return this._emailType == EmailType.Export
                    ? Strings.EmailExportEstimate_Title
                    : Strings.EmailEstimate_Title;
            }
        }
        public override AbstractValidator<EmailEstimateContainer> Validator { get { return null; } }

        public ReactiveCommand<Unit> SendEmailCommand { get; private set; }
        public ReactiveCommand<Unit> FilterEstimateContactCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> ShouldLockEstimateCommand { get; private set; }
        public ReactiveCommand<bool> ToggleEstimateLockedCommand { get; private set; }
        /// <summary>
        /// The field initializer runs before any constructor body, so every instance starts with a
        /// pop count of 1.
        /// </summary>
        private int _pagePopCount = 1;

        public EmailEstimateContainer(int estimateId)
        {
            EstimateId = estimateId;
            EmailType = EmailType.Estimate;
            NoteType = NoteType.EstimateEmail;
        }

        /// <summary>
        /// Export mail carries the MileRo export type used when submitting the work file; note type
        /// is the plain estimate type.
        /// </summary>
        public EmailEstimateContainer(int estimateId, EstimateMileRoExportType exportType)
        {
            // Export mail files its note under the plain Estimate note type, unlike the
            // EstimateEmail type used by the estimate constructors.
            this._exportType = exportType;
            this.EstimateId = estimateId;
            this.EmailType = EmailType.Export;
            this.NoteType = NoteType.Estimate;
        }

        /// <summary>
        /// Used for invoices and quotes, which are sent by ContainerId rather than EstimateId; any
        /// type other than Invoice or Quote leaves NoteType at its default.
        /// </summary>
        public EmailEstimateContainer(int containerId, int estimateId, EmailType type)
        {
            this.EstimateId = estimateId;
            this.ContainerId = containerId;
            this.EmailType = type;
            if (this.EmailType == EmailType.Invoice)
            {
                this.NoteType = NoteType.Invoice;
            }
            else if (this.EmailType == EmailType.Quote)
            {
                this.NoteType = NoteType.Quote;
            }
        }

        public EmailEstimateContainer(IEnumerable<int> estimateIds, int containerId, EmailType type)
        {
            // ToList copies the sequence into a new list, so later changes to the caller's
            // sequence don't reach this view model; a null argument throws before anything is
            // assigned.
            this.EstimateIds = estimateIds.ToList();
            this.ContainerId = containerId;
            this.EmailType = type;
            if (this.EmailType == EmailType.Invoice)
            {
                this.NoteType = NoteType.Invoice;
            }
            else if (this.EmailType == EmailType.Quote)
            {
                this.NoteType = NoteType.Quote;
            }
        }

        /// <summary>
        /// Same as the single-id constructor, plus the current lock state, which decides where a
        /// successful estimate email leads.
        /// </summary>
        public EmailEstimateContainer(int estimateId, bool isEstimateLocked)
        {
            EstimateId = estimateId;
            EstimateIsLocked = isEstimateLocked;
            EmailType = EmailType.Estimate;
            NoteType = NoteType.EstimateEmail;
        }

        protected override void Initialize()
        {
            SelectedContacts = new ReactiveList<SelectableContact>();
        }

        protected override void RegisterObservables()
        {
            // The lambda uses NavigateBackCommand and ShouldLockEstimateCommand, which are
            // assigned further down this method; that works because the body runs only when the
            // command executes, after RegisterObservables has finished.
            SendEmailCommand = ReactiveCommand.CreateAsyncTask( async _ =>
            {
                try
                {
                    IsLoading = true;

                    // Keeps only selected contacts that have an address, e.g. three selected
                    // contacts of which one has an empty address yield two recipients.
                    var selectedEmails = SelectedContacts.Where(c => c.IsSelected)
                        .Select(c => c.Contact.EmailAddress).Where(email => !string.IsNullOrEmpty(email)).ToList();

                    // With no usable address, the command ends quietly with Unit; the finally
                    // block still clears IsLoading.
                    if (!selectedEmails.Any())
                        return Unit.Default;

                    var cancellationTokenSource = new CancellationTokenSource();

                    switch (EmailType)
                    {
                        case EmailType.Export:

                            // Export is sent by contact id rather than by address, with the same
                            // selected and non-empty filter, so the ids match the recipients
                            // counted above.
                            var contactIds = SelectedContacts.Where(c => c.IsSelected && !string.IsNullOrEmpty(c.Contact.EmailAddress)).Select(c => c.Contact.ContactId).ToList();
                            var isExportSuccess = await ValroNixRepository.Current.WorkFileSubmitEmail(EstimateId, _exportType, contactIds, default(CancellationToken));
                            if(isExportSuccess)
                                NavigateBackCommand.Execute(null);
                            else
                                UserError.Throw(new UserError(Values.Strings.Exception_EmailFailedToSend, Values.Strings.Exception_PleaseWaitAMomentAndRetryAgain));
                            break;
                        case EmailType.Estimate:

                            var isEstimateEmailSent = await ValroNixRepository.Current.EmailEstimateContacts(EstimateId, selectedEmails, cancellationTokenSource.Token);
                            if (isEstimateEmailSent)
                            {
                                // An unlocked estimate goes through ShouldLockEstimateCommand
                                // instead of navigating back; an estimate that is already locked
                                // returns straight away.
                                if (EstimateIsLocked == false)
                                {
                                    ShouldLockEstimateCommand.Execute(null);
                                }
                                else
                                {
                                    NavigateBackCommand.Execute(null);
                                }
                            }
                           else
                                UserError.Throw(new UserError(Values.Strings.Exception_EmailFailedToSend, Values.Strings.Exception_PleaseWaitAMomentAndRetryAgain));

                            break;

                        case EmailType.Invoice:

                            // Invoices and quotes are addressed by ContainerId; EstimateId and
                            // EstimateIds are not passed on these branches.
                            var isInvoiceSent = await ValroNixRepository.Current.EmailInvoiceEstimateContacts(ContainerId, selectedEmails, cancellationTokenSource.Token);

                            if(isInvoiceSent)
                                NavigateBackCommand.Execute(null);
                            else
                                UserError.Throw(new UserError(Values.Strings.Exception_EmailFailedToSend, Values.Strings.Exception_PleaseWaitAMomentAndRetryAgain));

                            break;

                        case EmailType.Quote:

                            var isQuoteSent = await ValroNixRepository.Current.EmailQuote(ContainerId, selectedEmails, cancellationTokenSource.Token);

                            if(isQuoteSent)
                                NavigateBackCommand.Execute(null);
                            else
                                UserError.Throw(new UserError(Values.Strings.Exception_EmailFailedToSend, Values.Strings.Exception_PleaseWaitAMomentAndRetryAgain));

                            break;
                }
                }
                finally
                {
                    IsLoading = false;
                }
                return await Task.FromResult(Unit.Default);
            });

            // Authentication exceptions from the send are turned into a user error that carries
            // the authentication failure title and message.
            SendEmailCommand.CatchAndThrowUserError<Unit, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            ShouldLockEstimateCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
               return await Task.FromResult(Unit.Default);
            });

            ToggleEstimateLockedCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
               // Returns the repository's result; a false result leaves the user on this screen.
               var isSuccess = await this.ToggleEstimateLockedAsync(new CancellationTokenSource().Token);

                if (isSuccess)
                {
                    NavigateBackCommand.Execute(null);
                }

                return isSuccess;
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            FilterEstimateContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Each execution flips the search bar, so running it twice puts the bar back where
                // it started.
                DisplaySearchBar = !DisplaySearchBar;

                return await Task.FromResult(Unit.Default);
            });
        }

        /// <summary>
        /// IsLoading stays set for the length of the repository call and is cleared in finally,
        /// even when the call throws.
        /// </summary>
        protected async Task<bool> ToggleEstimateLockedAsync(CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;
                return await ValroNixRepository.Current.ToggleEstimateLockedAsync(EstimateId, cancellationToken);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
