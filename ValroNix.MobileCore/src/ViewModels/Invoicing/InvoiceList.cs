/*
 * Drives an invoice list screen that loads invoice summaries page by page from
 * ValroNixRepository.Current, sorts each batch by descending Number, and exposes open and late
 * totals as currency strings. LoadAsync checks the current account's role and then either fetches
 * the first page filtered by open or paid status and the search text, or loads a fixed set of ids
 * passed to the constructor. LoadMoreInvoicesCommand then appends further pages, using the list's
 * current count as the offset, until NextPageLoaded is set. Each row's view and delete commands
 * are forwarded to this view model's commands of the same purpose, so observers here receive the
 * chosen invoice id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Collections.Generic;
using FluentValidation;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Values;
using Unit = System.Reactive.Unit;
using EightBot.BigBang.ViewModel;
using ValroNix.Models;
using ValroNix.Models.Enums;
using ValroNix.API.Client.Exceptions;

namespace ValroNix.MobileCore.ViewModels.Invoicing
{
	public class InvoiceList
		: ViewModelBase<InvoiceList>
	{
		/// <summary>
		/// Used as the page size for both the first load and each load-more request, and as the
		/// end-of-data test: a first page shorter than this means nothing more is fetched.
		/// </summary>
		const int PageSize = 20;

		bool _displaySearchBar;
		string _searchBarFilter;
		bool _showOpenInvoicesOnly;
		bool _isAccountMember;
		double _openInvoiceTotalPrice;
		double _lateInvoiceTotalPrice;
		ObservableAsPropertyHelper<string> _displayOpenInvoiceTotalPrice;
		ObservableAsPropertyHelper<string> _displayLateInvoiceTotalPrice;
		bool _isLoadingMore;
		/// <summary>
		/// When true, LoadMoreInvoicesCommand skips its fetch; LoadAsync clears it and then sets it
		/// again once the data is known to be complete.
		/// </summary>
		bool _nextPageLoaded;

		public ReactiveCommand<Unit> ToggleFilterCommand;
		public ReactiveCommand<Unit> AddInvoiceCommand;
		public ReactiveCommand<int> ViewInvoiceCommand;
		public ReactiveCommand<bool> LoadInvoicesCommand;
		public ReactiveCommand<int> DeleteInvoiceCommand;
		public ReactiveCommand<Unit> PayInFullCommand;
		public ReactiveCommand<Unit> NavigateToPaidInFullCommand;
		public ReactiveCommand<Unit> ClearSearchCommand;
		public ReactiveCommand<Unit> LoadMoreInvoicesCommand;

		public bool DisplaySearchBar
		{
			get
			{
				return _displaySearchBar;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _displaySearchBar, value);
			}
		}

		public string SearchBarFilter
		{
			get
			{
				return _searchBarFilter;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _searchBarFilter, value);
			}
		}

		public bool ShowOpenInvoicesOnly
		{
			get
			{
				return _showOpenInvoicesOnly;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _showOpenInvoicesOnly, value);
			}
		}

		/// <summary>
		/// Backed by _isAccountMember and set by LoadCurrentAccountAsync: true only for the Owner
		/// or Admin account roles.
		/// </summary>
		public bool IsOwnerOrAdmin
		{
			get
			{
				return _isAccountMember;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isAccountMember, value);
			}
		}

		public double OpenInvoiceTotalPrice
		{
			get
			{
				return _openInvoiceTotalPrice;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _openInvoiceTotalPrice, value);
			}
		}

		public double LateInvoiceTotalPrice
		{
			get
			{
				return _lateInvoiceTotalPrice;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _lateInvoiceTotalPrice, value);
			}
		}

		public InvoiceListType ListType
		{
			get; 
			private set;
		}

		/// <summary>
		/// Read only for FromQuoteGeneratedInvoices lists; it stays null when the parameterless
		/// constructor is used.
		/// </summary>
		public IEnumerable<int> GeneratedInvoiceIds
		{
			get; 
			private set;
		}

		public ReactiveList<InvoiceSummary> AllInvoices
		{
			get; 
			private set;
		}

		/// <summary>
		/// Reads the helper created in RegisterObservables, so it fails if read before that method
		/// has run.
		/// </summary>
		public string DisplayOpenInvoiceTotalPrice
		{
			get
			{
				return _displayOpenInvoiceTotalPrice.Value;
			}
		}

		public string DisplayLateInvoiceTotalPrice
		{
			get
			{
				return _displayLateInvoiceTotalPrice.Value;
			}
		}

		public bool IsLoadingMore
		{
			get
			{
				return _isLoadingMore;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isLoadingMore, value);
			}
		}

		public bool NextPageLoaded
		{
			get
			{
                return _nextPageLoaded;
			}
			set
			{
                this.RaiseAndSetIfChanged(ref _nextPageLoaded, value);
			}
		}

		public override string Title
		{
			get
			{
				return "Invoices";
			}
		}

		public override AbstractValidator<InvoiceList> Validator
		{
			get
			{
				return null;
			}
		}

		public InvoiceList()
		{
			this.ListType = InvoiceListType.Normal;
		}

		public InvoiceList(IEnumerable<int> invoiceIds, InvoiceListType listType)
		{
            this.ListType = listType;
            this.GeneratedInvoiceIds = invoiceIds;
		}

		protected override void Initialize()
		{
			// Starts the status filter on Open; false switches both loads to Paid.
			ShowOpenInvoicesOnly = true;
            AllInvoices = new ReactiveList<InvoiceSummary>();
		}

		protected override void RegisterObservables()
		{
			ToggleFilterCommand = ReactiveCommand.CreateAsyncTask(_ =>
			{
				DisplaySearchBar = !DisplaySearchBar;

				return Task.FromResult(Unit.Default);
			});

			// LoadAsync is called without a token, so this load cannot be cancelled through this
			// command.
			LoadInvoicesCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
			LoadInvoicesCommand.CatchAndThrowUserError<bool, AuthenticationException>(Strings.Exception_AuthenticationFailureTitle,
				Strings.Exception_AuthenticationFailure);

			ViewInvoiceCommand = ReactiveCommand.CreateAsyncTask<int>(invoiceId =>
			{
				return Task.FromResult((int)invoiceId);
			});

			DeleteInvoiceCommand = ReactiveCommand.CreateAsyncTask<int>(invoiceId =>
			{
				return Task.FromResult((int)invoiceId);
			});

			AddInvoiceCommand = ReactiveCommand.CreateAsyncTask(_ =>
			{
				return Task.FromResult(Unit.Default);
			});

			// NavigateToPaidInFullCommand is assigned further down, but the lambda reads the field
			// only when it executes, after RegisterObservables has finished.
			PayInFullCommand = ReactiveCommand.CreateAsyncTask(_ =>
			{
				NavigateToPaidInFullCommand.Execute(null);

				return Task.FromResult(Unit.Default);
			});

			NavigateToPaidInFullCommand = ReactiveCommand.CreateAsyncTask(_ =>
			{
				return Task.FromResult(Unit.Default);
			});

			ClearSearchCommand = ReactiveCommand.CreateAsyncTask(_ =>
			{
				SearchBarFilter = string.Empty;

				return Task.FromResult(Unit.Default);
			});

			// C2 means currency with two decimals in the current culture, e.g. 1234.5 gives
			// "$1,234.50" under en-US.
			this.WhenAnyValue(vm => vm.OpenInvoiceTotalPrice, price => price.ToString("C2"))
				.ToProperty(this, vm => vm.DisplayOpenInvoiceTotalPrice, out _displayOpenInvoiceTotalPrice);

			this.WhenAnyValue(vm => vm.LateInvoiceTotalPrice, price => price.ToString("C2"))
				.ToProperty(this, vm => vm.DisplayLateInvoiceTotalPrice, out _displayLateInvoiceTotalPrice);

			LoadMoreInvoicesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				try
				{
					IsLoading = true;

					// Stops overlapping requests while a page is in flight, and stops fetching
					// once the end of the data has been reached.
					if (!IsLoadingMore && !NextPageLoaded)
					{
						IsLoadingMore = true;

						// The current row count is the offset, e.g. with 40 rows loaded this asks
						// for rows 40 to 59; the offset only lines up if the status and search
						// filter are the same as when the list was first loaded.
						var pagedInvoices = await ValroNixRepository.Current
							.LoadInvoicesForListAsync(AllInvoices.Count, PageSize, ShowOpenInvoicesOnly ? InvoiceStatus.Open : InvoiceStatus.Paid, SearchBarFilter, CancellationToken);

                        // An empty page marks the end, so later calls do no fetch.
                        if (pagedInvoices.Invoices.Any())
							await AppendEstimatesAsync(pagedInvoices.Invoices);
                        else NextPageLoaded = true;

						IsLoadingMore = false;
					}
				}
				catch (Exception)
				{
					// Errors are swallowed here; clearing the flag and leaving NextPageLoaded
					// false lets the next call try the same page again.
					IsLoadingMore = false;
				}
				finally
				{
					// Cleared even when the guard skipped the fetch, because the flag was set
					// before the guard.
					IsLoading = false;
				}
			});
		}

		protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				IsLoading = true;
				// Reset so load-more can work again after a refresh that follows a completed list.
				NextPageLoaded = false;

				IEnumerable<InvoiceSummary> invoiceSummaries = null;

				// Must load current account to determine if acting user is owner/admin
				await LoadCurrentAccountAsync();
				// LoadCurrentAccountAsync clears IsLoading in its finally, so it is set again to
				// stay true through the list fetch.
				IsLoading = true;

                switch (ListType)
                {
	                case InvoiceListType.Normal:
		                var pagedInvoices = await ValroNixRepository.Current
			                .LoadInvoicesForListAsync(0, PageSize, ShowOpenInvoicesOnly ? InvoiceStatus.Open : InvoiceStatus.Paid, SearchBarFilter, cancellationToken);

		                OpenInvoiceTotalPrice = pagedInvoices.OpenInvoiceTotalPrice;
		                LateInvoiceTotalPrice = pagedInvoices.LateInvoiceTotalPrice;

		                // A short first page means there is nothing more to load, e.g. 12 < 20
		                // sets the flag and load-more never fetches.
		                NextPageLoaded = pagedInvoices.Invoices.Count() < PageSize;

		                invoiceSummaries = pagedInvoices.Invoices;
		                break;
	                case InvoiceListType.FromQuoteGeneratedInvoices:
		                // The given ids are the whole list, so load-more is disabled.
		                NextPageLoaded = true;

		                var loadedInvoiceSummaries = await ValroNixRepository.Current.LoadInvoiceSummaries(GeneratedInvoiceIds, cancellationToken);

		                invoiceSummaries = loadedInvoiceSummaries;

		                // Returning false leaves AllInvoices as it was.
		                if (invoiceSummaries == null)
			                return false;
		                break;
                }

				// Any other ListType leaves invoiceSummaries null, which clears the list to empty.
				UpdateInvoicesAsync(invoiceSummaries ?? Enumerable.Empty<InvoiceSummary>());

				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}

		/// <summary>
		/// Replaces the whole list with the highest numbers first, inside one
		/// suppressed-notification block so listeners are not told about each row.
		/// </summary>
		void UpdateInvoicesAsync(IEnumerable<InvoiceSummary> invoices)
		{
			using (AllInvoices.SuppressChangeNotifications())
			{
				AllInvoices.Clear();

				AllInvoices.AddRange(invoices.OrderByDescending(x => x.Number));

				// Each reload adds subscriptions for the new rows; all of them are disposed
				// together with ViewModelBindings.
				Observable
					.Merge(AllInvoices.Select(e => e.ViewInvoiceCommand))
					.Subscribe(invoiceId => ViewInvoiceCommand.Execute(invoiceId))
					.DisposeWith(ViewModelBindings.Value);

				Observable
					.Merge(AllInvoices.Select(e => e.DeleteCommand))
					.Subscribe(invoiceId => DeleteInvoiceCommand.Execute(invoiceId))
					.DisposeWith(ViewModelBindings.Value);
			}
		}

		/// <summary>
		/// Appends a page without touching existing rows; sorting covers only this page, so earlier
		/// rows keep their places. Returns an already completed task.
		/// </summary>
		Task AppendEstimatesAsync(IEnumerable<InvoiceSummary> invoices)
		{
			using (AllInvoices.SuppressChangeNotifications())
			{
				AllInvoices.AddRange(invoices.OrderByDescending(x => x.Number));

				// Only the new rows are subscribed, so rows already in the list are not forwarded
				// a second time.
				Observable
					.Merge(invoices.Select(e => e.ViewInvoiceCommand))
                .Subscribe(invoiceId => ViewInvoiceCommand.Execute(invoiceId))
                .DisposeWith(ViewModelBindings.Value);

				Observable
					.Merge(invoices.Select(e => e.DeleteCommand))
                    .Subscribe(invoiceId => DeleteInvoiceCommand.Execute(invoiceId))
                    .DisposeWith(ViewModelBindings.Value);
			}

			return Task.FromResult(Unit.Default);
		}

		/// <summary>
		/// An exception from GetCurrentAccountAsync propagates to LoadAsync and stops the list
		/// load; true is returned only after the role has been set.
		/// </summary>
		protected async Task<bool> LoadCurrentAccountAsync()
		{
			try
			{
				IsLoading = true;

				var account = await ValroNixRepository.Current.GetCurrentAccountAsync();

				IsOwnerOrAdmin = account.AccountRole == AccountRoleType.Owner || account.AccountRole == AccountRoleType.Admin;

				return true;
			}
			finally
			{
				IsLoading = false;
			}
		}
	}
}
