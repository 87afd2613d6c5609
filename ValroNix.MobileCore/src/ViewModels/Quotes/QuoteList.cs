/*
 * Loads quote summaries from the repository into AllQuotes, keeps a derived list filtered by
 * invoiced status and search text, and rebuilds date-titled groups from that list whenever it
 * changes. AllQuotes and GroupedQuotes are created in Initialize and must exist before
 * RegisterObservables wires the derived list and grouping to them. Each quote's view and delete
 * commands are forwarded into this list's commands, whose results carry the quote id for
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

using FluentValidation;

using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.Extensions;

using ReactiveUI;

using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Quotes
{
	public class QuoteList : ViewModelBase<QuoteList>
	{
		public override string Title { get { return Strings.Quotes_Title; } }

		public override AbstractValidator<QuoteList> Validator => null;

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

		public ReactiveList<QuoteSummary> AllQuotes { get; private set; }

		private bool _showOpenQuotesOnly;
		public bool ShowOpenQuotesOnly
		{
			get { return _showOpenQuotesOnly; }
			set { this.RaiseAndSetIfChanged(ref _showOpenQuotesOnly, value); }
		}

		public IReactiveDerivedList<QuoteSummary> FilteredQuotes { get; private set; }

		public ReactiveList<GroupedViewModelBase<QuoteSummary>> GroupedQuotes { get; private set; }

		public ReactiveCommand<Unit> ToggleOpenAllQuotesCommand;
		public ReactiveCommand<Unit> AddQuoteCommand;
		public ReactiveCommand<int> ViewQuoteCommand;
		public ReactiveCommand<Unit> LoadQuotesCommand;
		public ReactiveCommand<int> DeleteQuoteCommand;
		public ReactiveCommand<Unit> ToggleFilterDisplayCommand;

		protected override void Initialize()
		{
			base.Initialize();

			AllQuotes = new ReactiveList<QuoteSummary>();
			GroupedQuotes = new ReactiveList<GroupedViewModelBase<QuoteSummary>>();

			ShowOpenQuotesOnly = true;
		}

		protected override void RegisterObservables()
		{
			// The filter runs again over every quote in AllQuotes whenever SearchBarFilter or
			// ShowOpenQuotesOnly changes, through the merged signalReset stream.
			FilteredQuotes = AllQuotes.CreateDerivedCollection(
				x => x,

				filter: x =>
				{
					string sbf = SearchBarFilter;

					// the first check removes any closed quotes if the user is just looking at open quotes and removes open quotes if the user
					// only wants to see closed quotes
					bool opq = ShowOpenQuotesOnly;
					if (opq && x.IsInvoiced || !opq && !x.IsInvoiced) { return false; }

					// Blank or whitespace-only search text keeps every quote that passed the
					// status check.
					if (String.IsNullOrWhiteSpace(sbf))
						return true;

					// Matching is a case-insensitive substring test on each field; the number is
					// compared by its string form, so searching "12" matches quote 312.
					return 
					(x.Name != null && x.Name.Contains(sbf, StringComparison.OrdinalIgnoreCase))
					|| x.Number.ToString().Contains(sbf, StringComparison.OrdinalIgnoreCase)
					|| (x.PrimaryContact.LastName != null && x.PrimaryContact.LastName.Contains(sbf, StringComparison.OrdinalIgnoreCase))
					|| (x.VehicleDisplay != null && x.VehicleDisplay.Contains(sbf, StringComparison.OrdinalIgnoreCase))
					|| x.VehicleDisplays != null && x.VehicleDisplays.Any(y => y.Contains(sbf, StringComparison.OrdinalIgnoreCase));
				},

				signalReset: Observable.Merge(
					(this).WhenAny(vm => vm.SearchBarFilter, x => Unit.Default),
					(this).WhenAny(vm => vm.ShowOpenQuotesOnly, x => Unit.Default)
				)
			);

			// Groups are cleared and rebuilt from scratch on each change. Quotes go in newest
			// first, and undated quotes sort lowest, so the no-date group ends up last.
			this.WhenAnyObservable(x => x.FilteredQuotes.Changed)
				.Subscribe(_ =>
			{
				GroupedQuotes.Clear();
				foreach (var quote in FilteredQuotes.OrderByDescending(q => q.CreatedDate))
				{
					if (!quote.CreatedDate.HasValue)
					{
						if (!GroupedQuotes.Any(oe => oe.GroupTitle.Equals(Strings.QuotesList_NoDate, StringComparison.OrdinalIgnoreCase)))
							GroupedQuotes.Add(new GroupedViewModelBase<QuoteSummary> { GroupTitle = Strings.QuotesList_NoDate });

						GroupedQuotes.First(oe => oe.GroupTitle.Equals(Strings.QuotesList_NoDate, StringComparison.OrdinalIgnoreCase))
							.Items.Add(quote);
					}
					else
					{
						// The title is the local date in the long date pattern, so quotes created
						// on the same local day share one group whatever their time.
						var formattedDate = quote.CreatedDate.Value.ToLocalTime().LocalDateTime.ToString("D");

						if (!GroupedQuotes.Any(oe => oe.GroupTitle.Equals(formattedDate, StringComparison.OrdinalIgnoreCase)))
							GroupedQuotes.Add(new GroupedViewModelBase<QuoteSummary> { GroupTitle = formattedDate });

						GroupedQuotes.First(oe => oe.GroupTitle.Equals(formattedDate, StringComparison.OrdinalIgnoreCase))
							.Items.Add(quote);
					}
				}
			});

			(this).WhenAnyValue(x => x.SearchBarFilter)
				.Where(sbf => !string.IsNullOrEmpty(sbf))
				.Subscribe(_ => DisplaySearchBar = true);

			// Only flips visibility; the completed task makes the command finish at once.
			ToggleFilterDisplayCommand = ReactiveCommand.CreateAsyncTask(_ =>
			{
				DisplaySearchBar = !DisplaySearchBar;
				return Task.FromResult(Unit.Default);
			});

			// IsLoading is reset in finally, so a failed load still clears the loading state.
			LoadQuotesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				try
				{
					IsLoading = true;

					CancellationTokenSource cts = new CancellationTokenSource();
					var quotes = await ValroNixRepository.Current.LoadQuotes(cts.Token);

					// Oldest first, with undated quotes treated as the earliest possible time.
					await UpdateQuotesAsync(quotes.OrderBy(x => x.CreatedDate ?? DateTimeOffset.MinValue));
				}
				finally
				{
					IsLoading = false;
				}
			});

			// Only echoes the id; whoever subscribes to this command's results handles the
			// navigation.
			ViewQuoteCommand = ReactiveCommand.CreateAsyncTask(async quoteId =>
			{
				return await Task.FromResult((int)quoteId);
			});

			// Likewise only echoes the id for subscribers to perform the deletion.
			DeleteQuoteCommand = ReactiveCommand.CreateAsyncTask(async quoteId =>
			{
				return await Task.FromResult((int)quoteId);
			});

			// Emits a single Unit for subscribers to react to.
			AddQuoteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
			{
				return await Observable.Return(Unit.Default);
			});
		}

		private async Task UpdateQuotesAsync(IEnumerable<QuoteSummary> quotes)
		{
			// Change notifications stay suppressed until the reload finishes, so the
			// derived filtered list and the grouping see one reset rather than an update per added
			// quote.
			using (AllQuotes.SuppressChangeNotifications())
			{
				// The list is replaced on the main thread scheduler.
				await Observable.Start(() =>
				{
					AllQuotes.Clear();
					// Each quote's view and delete commands are then merged and forwarded to this
					// list's commands. These subscriptions are added to ViewModelBindings and
					// created again on every reload.
					AllQuotes.AddRange(quotes);

					// creates the subscription (with dispose) to view a selected quote
					Observable.Merge(AllQuotes.Select(e => e.ViewQuoteCommand)).Subscribe(x => ViewQuoteCommand.Execute(x)).DisposeWith(ViewModelBindings.Value);
					// creates the subscription (with dispose) to delete a quote
					Observable.Merge(AllQuotes.Select(e => e.DeleteCommand)).Subscribe(x => DeleteQuoteCommand.Execute(x)).DisposeWith(ViewModelBindings.Value);
				}, RxApp.MainThreadScheduler);
			}
		}
	}
}
