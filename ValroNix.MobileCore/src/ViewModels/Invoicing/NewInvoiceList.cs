/*
 * Shows a batch of new invoices, optionally tied to a quote, and saves them together. The
 * constructors load the invoices into Invoices and forward each invoice's AcceptCommand into
 * NavigateToEditNewInvoiceCommand. InvoiceCount follows the list's count on the main thread.
 * SaveCommand runs SaveAsync, which stores the invoices, marks the quote as invoiced when one is
 * set, and then fires NavigateBackCommand.
 */
using System;
using Humanizer;
using FluentValidation;
using System.Reactive;
using System.Reactive.Linq;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Extensions;
using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;
using System.Collections.Generic;
using ReactiveUI;
using System.Threading.Tasks;
using System.Threading;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class NewInvoiceList : ViewModelBase<NewInvoiceList>
    {
        private int? _quoteId;
        private int _invoiceCount;
        /// <summary>
        /// This is a count of saves in progress rather than a flag, so overlapping saves keep
        /// IsSaving true until the last one ends.
        /// </summary>
        private int _isSaving;

        public int? QuoteId
        {
            get => _quoteId;
            set => this.RaiseAndSetIfChanged(ref _quoteId, value);
        }

        public int InvoiceCount
        {
            get => _invoiceCount;
            set => this.RaiseAndSetIfChanged(ref _invoiceCount, value);
        }

        public bool IsSaving
        {
            get => _isSaving > 0;
            // True adds one, and false subtracts one without going below zero. Two saves started
            // give 2, one ending gives 1, and IsSaving stays true. Setting false at 0 leaves 0 and
            // raises nothing.
            set => this.RaiseAndSetIfChanged(ref _isSaving, _isSaving + (value ? 1 : (_isSaving > 0 ? -1 : 0)));
        }

        public ReactiveList<Invoice> Invoices { get; private set; }

        public override string Title => "New Invoices";

        public override AbstractValidator<NewInvoiceList> Validator => null;

        public ReactiveCommand<bool> SaveCommand { get; private set; }

        public ReactiveCommand<Unit> CancelCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Invoice> NavigateToEditNewInvoiceCommand { get; private set; }

        public NewInvoiceList(IEnumerable<Invoice> invoices)
        {
            if (invoices == null)
                throw new ArgumentNullException(nameof(invoices));

            SetInvoices(invoices);
        }

        public NewInvoiceList(int? quoteId, IEnumerable<Invoice> invoices)
        {
            if (invoices == null)
                throw new ArgumentNullException(nameof(invoices));
            
            // With a null quoteId, SaveAsync skips marking a quote as invoiced.
            QuoteId = quoteId;
            SetInvoices(invoices);
        }

        protected override void Initialize()
        {
            Invoices = new ReactiveList<Invoice>();
        }

        protected override void RegisterObservables()
        {
            this.SaveCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await SaveAsync());
            // These commands only emit Unit, or the invoice passed in; their subscribers do the
            // actual navigation.
            this.CancelCommand = ReactiveCommand.CreateAsyncTask<Unit>(_ => Task.FromResult(Unit.Default));
            this.NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(_ => Task.FromResult(Unit.Default));
            this.NavigateToEditNewInvoiceCommand = ReactiveCommand.CreateAsyncTask<Invoice>(invoice => Task.FromResult((Invoice)invoice));

            // WhenAnyObservable follows the Invoices property, so the count keeps tracking if the
            // list instance is replaced.
            this.WhenAnyObservable(vm => vm.Invoices.CountChanged)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe((count) => InvoiceCount = count);
        }

        protected void SetInvoices(IEnumerable<Invoice> invoices)
        {
            // Notifications are held back while the list is cleared and refilled, so listeners
            // aren't notified once per item.
            using (Invoices.SuppressChangeNotifications())
            {
                Invoices.Clear();
                Invoices.AddRange(invoices);

                foreach (var invoice in Invoices)
                {
                    invoice.AcceptCommand.Subscribe(x => this.NavigateToEditNewInvoiceCommand.Execute(invoice));
                }
            }
        }

        protected async Task<bool> SaveAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                this.IsSaving = true;

                var result = await ValroNixRepository.Current.SaveInvoices(Invoices, cancellationToken);

                // A null repository result counts as a failed save: the quote is not marked and no
                // navigation happens.
                if (result == null)
                {
                    return false;
                }

                if (this.QuoteId != null)
                {
                    await ValroNixRepository.Current.SaveQuoteIsInvoiced(this.QuoteId.Value, cancellationToken);
                }

                // Navigating only after both saves finish keeps the screen open when either call
                // throws.
                this.NavigateBackCommand.Execute(null);

                return true;
            }
            finally
            {
                // This runs on success, on a false return and on exceptions, undoing the increment
                // made above.
                this.IsSaving = false;
            }
        }
    }
}
