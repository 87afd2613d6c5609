/*
 * A view model that shows unpaid invoices from the repository in pages of 20, filtered by the
 * search bar text, and pays the ones marked IsSelected in full. LoadCommand fetches the first page
 * and replaces the list. LoadMoreInvoicesCommand then appends later pages, starting at the current
 * count, until an empty page comes back. SaveCommand sends the selected ids and runs
 * NavigateBackCommand when the payment succeeds. IsValid is recomputed through Validate whenever
 * the view model or its list changes, and it is false while IsLoading is set.
 */
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Validators.Invoicing;
using ValroNix.MobileCore.Values;
using ValroNix.Models.Enums;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Concurrency;
using Acr.UserDialogs;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
    public class PaidInFullList : ViewModelBase<PaidInFullList>
    {
        /// <summary>
        /// This is the page size for the first page and for each later page; LoadAsync's
        /// end-of-list check uses the literal 20, which matches this value.
        /// </summary>
        private const int PageSize = 20;

        private readonly PaidInFullListValidator _validator = new PaidInFullListValidator();

        private bool _displaySearchBar;
        public bool DisplaySearchBar
        {
            get { return _displaySearchBar; }
            set { this.RaiseAndSetIfChanged(ref _displaySearchBar, value); }
        }

        private string _searchBarFilter;
        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        private int _invoiceCount;
        public int InvoiceCount
        {
            get { return _invoiceCount; }
            set { this.RaiseAndSetIfChanged(ref _invoiceCount, value); }
        }

        private int _selectedInvoiceCount;
        public int SelectedInvoiceCount
        {
            get { return _selectedInvoiceCount; }
            set { this.RaiseAndSetIfChanged(ref _selectedInvoiceCount, value); }
        }

        public ReactiveList<InvoiceSummary> AllInvoices { get; private set; }

        public override string Title
        {
            get { return Strings.PaidInFullList_Title; }
        }

        public override AbstractValidator<PaidInFullList> Validator
        {
            get { return _validator; }
        }

        private bool _isLoadingMore;
        public bool IsLoadingMore
        {
            get { return _isLoadingMore; }
            set { this.RaiseAndSetIfChanged(ref _isLoadingMore, value); }
        }

        /// <summary>
        /// True once a fetch shows there is nothing further to fetch; it then blocks
        /// LoadMoreInvoicesCommand until LoadAsync sets it again from a fresh first page.
        /// </summary>
        private bool _nextPageLoaded;
        public bool NextPageLoaded
        {
            get { return _nextPageLoaded; }
            set { this.RaiseAndSetIfChanged(ref _nextPageLoaded, value); }
        }

        public ReactiveCommand<Unit> ToggleFilterCommand { get; private set; }
        public ReactiveCommand<Unit> ClearSearchCommand { get; private set; }
        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<bool> SaveCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> LoadMoreInvoicesCommand { get; private set; }

        public PaidInFullList()
        { }

        protected override void Initialize()
        {
            AllInvoices = new ReactiveList<InvoiceSummary>();
        }

        protected override void RegisterObservables()
        {
            // Flips the search bar's visibility synchronously, wrapped as a completed task to fit
            // the async command shape.
            ToggleFilterCommand = ReactiveCommand.CreateAsyncTask(_ => { DisplaySearchBar = !DisplaySearchBar; return Task.FromResult(Unit.Default); });
            ClearSearchCommand = ReactiveCommand.CreateAsyncTask(_ => { SearchBarFilter = string.Empty; return Task.FromResult(Unit.Default); });

            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
            // Authentication failures from loading are turned into a user error with the localized
            // title and message instead of faulting the command.
            LoadCommand.CatchAndThrowUserError<bool, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await SaveAsync(true));
            SaveCommand.CatchAndThrowUserError<bool, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);

            // Completes immediately; its execution is the signal a subscriber can use to navigate
            // back.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(Unit.Default); });

            // Keeps InvoiceCount equal to the list's count as pages are added or the list is
            // reloaded.
            AllInvoices.CountChanged.Subscribe(count => InvoiceCount = count);

            // Re-runs Validate on every property change of this view model so IsValid follows the
            // form state.
            this
                .Changed
                .Select(_ => Validate())
                .ToProperty(this, vm => vm.IsValid, out _isValid);

            // Also re-runs Validate when AllInvoices raises Changed; WhenAnyObservable follows the
            // list even if the property is reassigned.
            this
                .WhenAnyObservable(vm => vm.AllInvoices.Changed)
                .Select(_ => Validate())
                .ToProperty(this, vm => vm.IsValid, out _isValid);

            LoadMoreInvoicesCommand = ReactiveCommand.CreateAsyncTask(async _ => 
            {
                try
                {
                    IsLoading = true;

                    // Skips the fetch while another page is in flight or after the end is reached;
                    // for example, with 40 invoices loaded it requests skip 40, take 20.
                    if(!IsLoadingMore && !NextPageLoaded)
                    {
                        IsLoadingMore = true;
                        var newInvoices = await ValroNixRepository.Current.LoadInvoicesForListAsync(AllInvoices.Count, PageSize, InvoiceStatus.Unpaid, SearchBarFilter, CancellationToken);

                        if (newInvoices.Invoices.Any())
                        {
                            // Adds the whole page under suppressed notifications instead of
                            // raising a change per item.
                            using (AllInvoices.SuppressChangeNotifications())
                            {
                                AllInvoices.AddRange(newInvoices.Invoices);
                            }
                        }
                        else
                        {
                            // An empty page means every invoice is already loaded.
                            NextPageLoaded = true;
                        }

                        IsLoadingMore = false;
                    }
                }
                catch(Exception)
                {
                    // Errors are swallowed, but IsLoadingMore must be cleared here because the
                    // reset above is skipped on an exception, and leaving it true would block all
                    // later page loads.
                    IsLoadingMore = false;
                }
                finally
                {
                    IsLoading = false;
                }
            });
        }

        /// <summary>
        /// Loads the first page from offset 0 and replaces the list; it sets NextPageLoaded when
        /// that page is short.
        /// </summary>
        protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            { 
                IsLoading = true;

                var invoices = await ValroNixRepository.Current.LoadInvoicesForListAsync(0, PageSize, InvoiceStatus.Unpaid, SearchBarFilter, cancellationToken);
                // A page shorter than 20 is the last one: 12 results set it true, while exactly 20
                // leave it false, so the next load-more may return empty and set it then.
                NextPageLoaded = invoices.Invoices.Count() < 20;

                using (AllInvoices.SuppressChangeNotifications())
                {
                    // Clear and refill happen under one suppression so observers see the new list
                    // at once rather than an empty one in between.
                    AllInvoices.Clear();
                    AllInvoices.AddRange(invoices.Invoices);
                }

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected async Task<bool> SaveAsync(bool navigateBackOnSuccess = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                IsLoading = true;

                // Only invoices whose IsSelected flag is set are paid, identified by Id.
                var selectedInvoiceIds = AllInvoices.Where(x => x.IsSelected).Select(x => x.Id).ToList();
                var success = await ValroNixRepository.Current.PayInvoicesInFull(selectedInvoiceIds);

                if(!success)
                {
                    // Reports the failure through ReactiveUI's UserError; execution then continues
                    // and the method returns false.
                    await UserError.Throw("Failed to pay invoices in full");
                }

                // Navigation happens only when requested and the payment succeeded; SaveCommand
                // always requests it.
                if(navigateBackOnSuccess && success)
                {
                    NavigateBackCommand.Execute(null);
                }

                return success;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// A busy view model counts as invalid whatever its field values are; otherwise the
        /// PaidInFullListValidator decides.
        /// </summary>
        protected bool Validate()
        {
            if (IsLoading)
            {
                return false;
            }

            var result = Validator.Validate(this);
            return result.IsValid;
        }
    }
}
