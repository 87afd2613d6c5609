/*
 * Holds the payables screen's state: a full list loaded from the repository, a filtered view
 * driven by the search text and the open-or-all status, per-owner groups rebuilt from that view,
 * and two currency totals. InitializeCommand loads the data and hands it to UpdatePayablesAsync,
 * which replaces AllPayables on the main thread. The derived FilteredPayables then re-evaluates,
 * and each change to it recomputes both totals and rebuilds GroupedPayables. Changing
 * SearchBarFilter or PayableDisplayStatus resets the filtered view and so drives the same chain.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.Enums;
using System.Runtime.Serialization;
using System.Threading;

namespace ValroNix.MobileCore.ViewModels.Accounting
{
    public class PayableList : ViewModelBase<PayableList>
    {

        private PayableDisplayStatus _payableDisplayStatus;
        public PayableDisplayStatus PayableDisplayStatus
        {
            get { return _payableDisplayStatus; }
            set { this.RaiseAndSetIfChanged(ref _payableDisplayStatus, value); }
        }

        private string _searchBarFilter;
        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        private bool _displaySearchBar;
        public bool DisplaySearchBar
        {
            get { return _displaySearchBar; }
            set { this.RaiseAndSetIfChanged(ref _displaySearchBar, value); }
        }

        private ObservableAsPropertyHelper<string> _openPayablesTotal;
        public string OpenPayablesTotal
        {
            get { return _openPayablesTotal.Value ?? string.Empty; }
        }

        private ObservableAsPropertyHelper<string> _latePayablesTotal;
        public string LatePayablesTotal
        {
            get { return _latePayablesTotal.Value ?? string.Empty; }
        }

        [DataMember]
        public ReactiveList<Payable> AllPayables { get; private set; }

        public IReactiveDerivedList<Payable> FilteredPayables { get; private set; }

        [DataMember]
        public ReactiveList<GroupedViewModelBase<Payable>> GroupedPayables { get; private set; }

        public override string Title
        {
            get { return "Payables"; }
        }

        public override FluentValidation.AbstractValidator<PayableList> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<Unit> InitializeCommand { get; private set; }
        public ReactiveCommand<Unit> ShowAllPayablesCommand { get; private set; }
        public ReactiveCommand<Unit> ShowOpenPayablesCommand { get; private set; }
        public ReactiveCommand<Unit> ToggleFilterCommand { get; private set; }
        public ReactiveCommand<Payable> ViewPayableCommand { get; private set; }
        public ReactiveCommand<Unit> ClearSearchCommand { get; private set; }

        public PayableList()
        {
        }

        protected override void Initialize()
        {
            AllPayables = new ReactiveList<Payable>();
            GroupedPayables = new ReactiveList<GroupedViewModelBase<Payable>>();

            // Set through the backing field, so the open-only default raises no change
            // notification.
            _payableDisplayStatus = PayableDisplayStatus.ShowOpenPayables;
        }

        protected override void RegisterObservables()
        {
            // An empty filter makes the predicate fall back to the status check alone.
            ClearSearchCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                SearchBarFilter = string.Empty;
                return Task.FromResult(Unit.Default);
            });

            InitializeCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;

                    var cts = new CancellationTokenSource();
                    var payables = await ValroNixRepository.Current.LoadPayables(cts.Token);
                    await UpdatePayablesAsync(payables);
                }
                finally
                {
                    // Reset in finally so a failed repository load does not leave IsLoading set.
                    IsLoading = false;
                }
            });

            ToggleFilterCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                DisplaySearchBar = !DisplaySearchBar;
                return await Task.FromResult(Unit.Default);
            });

            ShowAllPayablesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                PayableDisplayStatus = await Task.FromResult(PayableDisplayStatus.ShowAllPayables);
            });

            ShowOpenPayablesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                PayableDisplayStatus = await Task.FromResult(PayableDisplayStatus.ShowOpenPayables);
            });

            // Emits the payable it is executed with; UpdatePayablesAsync forwards each item's own
            // ViewPayableCommand here, giving one stream for the whole list.
            ViewPayableCommand = ReactiveCommand.CreateAsyncTask<Payable>(payable => Task.FromResult((Payable)payable));

            // Reads AllPayables, so Initialize must already have created it. signalReset re-runs
            // the predicate over every item whenever SearchBarFilter or PayableDisplayStatus
            // changes.
            FilteredPayables = AllPayables.CreateDerivedCollection(
                x => x,
                x =>
                {
                    var filter = SearchBarFilter;
                    // True when all payables are shown, or when only open ones are shown and this
                    // one is open.
                    var showOnlyOpen = (_payableDisplayStatus == PayableDisplayStatus.ShowOpenPayables && x.IsOpen) || _payableDisplayStatus == PayableDisplayStatus.ShowAllPayables;

                    if (string.IsNullOrWhiteSpace(filter))
                        return showOnlyOpen;

                    // Case-insensitive substring match, e.g. filter "12" keeps an open payable
                    // numbered 1234 under ShowOpenPayables because "1234" contains "12"; a null
                    // owner name is skipped rather than matched.
                    return
                        showOnlyOpen &&
                        (x.Number.ToString().Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                        x.ParentInvoiceNumber.ToString().Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                        (x.OwnerNameFormatted != null && x.OwnerNameFormatted.Contains(filter, StringComparison.OrdinalIgnoreCase)));
                },
                signalReset: this.WhenAnyValue(vm => vm.SearchBarFilter, vm => vm.PayableDisplayStatus));

            // Sums over AllPayables rather than the filtered view, so searching leaves it
            // unchanged; unpaid amounts of 10.50 and 4.25 give 14.75, formatted as currency in the
            // current culture.
            FilteredPayables.Changed
                             .Select(_ => AllPayables
                                                         .Where(x => x.IsOpen && x.AmountUnpaid.HasValue)
                                                         .Sum(x => x.AmountUnpaid.Value)
                                                         .ToString("C2"))
                                                         .ToProperty(this, vm => vm.OpenPayablesTotal, out _openPayablesTotal);

            // Takes every payable due before today's date that has an unpaid amount, without
            // checking IsOpen, and is recomputed only when the filtered view changes.
            FilteredPayables.Changed
                             .Select(_ => AllPayables
                                                         .Where(x => x.DueDate < DateTime.Now.Date && x.AmountUnpaid.HasValue)
                                                         .Sum(x => x.AmountUnpaid.Value)
                                                         .ToString("C2"))
                                                         .ToProperty(this, vm => vm.LatePayablesTotal, out _latePayablesTotal);


            // Reorganize items when search results are updated.
            FilteredPayables.Changed
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    // Regroup all list items:
                    using (GroupedPayables.SuppressChangeNotifications())
                    {
                        // Groups are rebuilt from scratch with notifications suppressed, so bound
                        // views see one update instead of one per change.
                        GroupedPayables.Clear();

                        // Descending owner last name sets both group order and item order within
                        // each group.
                        foreach (var payable in FilteredPayables.OrderByDescending(p => p.OwnerLastName))
                        {
                            var owner = payable.OwnerNameFormatted;

                            // Groups are keyed by formatted owner name compared
                            // case-insensitively; payables with a null name share one null-titled
                            // group, since string.Equals treats two nulls as equal.
                            if (!GroupedPayables.Any(gp => string.Equals(gp.GroupTitle, owner, StringComparison.OrdinalIgnoreCase)))
                            {
                                GroupedPayables.Add(new GroupedViewModelBase<Payable>
                                                        {
                                                            GroupTitle = payable.OwnerNameFormatted
                                                        });
                            }

                            //Add payable to payable group - matching owner name (there will only be one at this point)
                            GroupedPayables
                                .First(gp => string.Equals(gp.GroupTitle, payable.OwnerNameFormatted, StringComparison.OrdinalIgnoreCase))
                                .Items.Add(payable);
                        }
                    }
            });
        }

        async Task UpdatePayablesAsync(IEnumerable<Payable> payables)
        {
            // With notifications suppressed, the derived view sees a single reset when this block
            // ends instead of one change per added item.
            using (AllPayables.SuppressChangeNotifications())
            {
                await Observable.Start(() =>
                {
                    AllPayables.Clear();
                    // Newest created first; ToList sorts once so AddRange and the merge below
                    // enumerate the same items.
                    payables = payables.OrderByDescending(x => x.CreatedDate).ToList();
                    AllPayables.AddRange(payables);

                    // The subscription lasts until ViewModelBindings is disposed, not until the
                    // list is next replaced.
                    Observable
                        .Merge(AllPayables.Select(p => p.ViewPayableCommand))
                        .Subscribe(invoiceId => ViewPayableCommand.Execute(invoiceId))
                        .DisposeWith(ViewModelBindings.Value);
                }, RxApp.MainThreadScheduler);
            }
        }
    }
}
