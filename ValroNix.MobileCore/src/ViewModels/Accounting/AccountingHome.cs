/*
 * Builds the accounting home menu, an ordered list of AccountingHomeItem entries (Invoices,
 * Payables, Statements), from the current account's role and its subscription access. LoadCommand
 * fetches both concurrently, and only if both succeed does it rebuild the list, dropping entries
 * the user may not see. It then subscribes to each entry's AcceptCommand. Through ItemSelected,
 * accepting an enabled entry runs the matching View command. StatementUrl picks a reports address
 * from Api.ApiType.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using ReactiveUI;
using EightBot.BigBang.ViewModel;
using ValroNix.Models;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.Values;

namespace ValroNix.MobileCore.ViewModels.Accounting
{
    public class AccountingHome : ViewModelBase<AccountingHome>
    {
        #region Constructors

        /// <summary>
        /// hideStatementLink removes the Statements entry whatever the subscription allows. It is
        /// read only when LoadCommand runs, so setting it here is early enough.
        /// </summary>
        public AccountingHome(bool hideStatementLink = false)
        {
            _hideStatementLink = hideStatementLink;

        }
        #endregion

        #region Properties
        private bool _hideStatementLink = false;
        private const string Invoices = "Invoices";
        private const string Payables = "Payables";
        private const string Statements = "Statements";
        public string StatementUrl
        {
            get
            {
                // The match is exact and case-sensitive, so any unlisted or differently cased
                // value falls through to the same address as LIVE.
                if (Api.ApiType.Equals("LIVE"))
                    return "https://www.portal.example/my-account/reports";
                else if (Api.ApiType.Equals("HOT"))
                    return "https://portal-hot.example/my-account/reports";
                else if (Api.ApiType.Equals("BETA"))
                    return "https://portal-stage.example/my-account/reports";
                else if (Api.ApiType.Equals("DEV"))
                    return "https://portal-dev.example/my-account/reports";
                else
                    return "https://www.portal.example/my-account/reports";
            }
        }
        public ReactiveList<AccountingHomeItem> AccountingHomeItemList { get; private set; }
        public ReactiveCommand<Unit> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> ViewInvoicesCommand { get; private set; }
        public ReactiveCommand<Unit> ViewPayablesCommand { get; private set; }
        public ReactiveCommand<Unit> ViewStatementsCommand { get; private set; }
        public override string Title
        {
            get { return Strings.Accounting_Title; }
        }
        private bool _payablesEnabled;
        public bool PayablesEnabled
        {
            get { return _payablesEnabled; }
            set
            {
                this.RaiseAndSetIfChanged(ref _payablesEnabled, value);
            }
        }

        public bool ReportLinkVisible
        {
            get { return _reportLinkVisible; }
            set
            {
                this.RaiseAndSetIfChanged(ref _reportLinkVisible, value);
            }
        }

        /// <summary>
        /// Stored in _currentUserIsAccountMember and set by GetCurrentAccountAsync from the account
        /// role. When false, LoadCommand leaves the Payables entry out entirely instead of
        /// disabling it.
        /// </summary>
        public bool PayablesVisible
        {
            get { return _currentUserIsAccountMember; }
            set
            {
                this.RaiseAndSetIfChanged(ref _currentUserIsAccountMember, value);
            }
        }

        private bool _reportLinkVisible;
        private bool _currentUserIsAccountMember;
        public override AbstractValidator<AccountingHome> Validator
        {
            get { return null; }
        }
        #endregion

        #region Methods

        protected override void Initialize()
        {
            AccountingHomeItemList = new ReactiveList<AccountingHomeItem>();
        }
        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Both fetches run in parallel and each catches its own exceptions, so WhenAll
                // always yields two flags: results[0] for the account and results[1] for the
                // subscription.
                var results = await Task.WhenAll(GetCurrentAccountAsync(), GetSubscriptionAsync());
                // The two failures are checked separately, so both errors are raised if both
                // fetches fail.
                if (!results[0])
                    await UserError.Throw(Values.Strings.Exception_AuthenticationFailure);
                if (!results[1])
                    await UserError.Throw("Failed to load subscription plan.");
                // On any failure the list is left as it was from the previous load, neither
                // cleared nor rebuilt.
                if (results[0] && results[1])
                {
                    // Suppressing notifications batches the Clear and AddRange, so observers get a
                    // single reset rather than one event per change.
                    using (AccountingHomeItemList.SuppressChangeNotifications())
                    {
                        AccountingHomeItemList.Clear();
                        // A payables entry that is visible but not in the subscription is still
                        // listed, but disabled and labelled as an enterprise feature.
                        var payablesItem = new AccountingHomeItem()
                        {
                            Name = Payables,
                            Detail = PayablesEnabled ? string.Empty : "Enterprise Feature",
                            Enabled = PayablesEnabled
                        };

                        var statementsItem = new AccountingHomeItem()
                        {
                            Name = Statements,
                            Enabled = true
                        };

                        var items = new List<AccountingHomeItem>()
                        {
                            new AccountingHomeItem()
                            {
                                Name = Invoices,
                                Enabled = true
                            },
                            payablesItem,
                            statementsItem,

                        };
                        // Example: an account that is neither AccountHolder nor Administrator,
                        // with report access and no hide flag, ends with Invoices then Statements.
                        if (!PayablesVisible)
                            items.Remove(payablesItem);

                        if (!ReportLinkVisible || _hideStatementLink)
                            items.Remove(statementsItem);

                        AccountingHomeItemList.AddRange(items);
                        // Every load creates new item instances, so each subscription is tied to
                        // an item from this load.
                        foreach (var item in AccountingHomeItemList)
                            item.AcceptCommand.Subscribe(ItemSelected);
                    }
                }
                return await Task.FromResult(Unit.Default);
            });
            // These commands do nothing but yield Unit, so anything that happens on selection
            // comes from whatever observes them.
            ViewInvoicesCommand = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));
            ViewPayablesCommand = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));
            ViewStatementsCommand = ReactiveCommand.CreateAsyncTask(async _ => await Observable.Return(Unit.Default));
        }
        protected async Task<bool> GetCurrentAccountAsync()
        {
            try
            {
                IsLoading = true;
                var account = await ValroNixRepository.Current.GetCurrentAccountAsync();
                // Only AccountHolder and Administrator roles may see Payables.
                PayablesVisible = account.AccountRole.Equals(AccountRoleType.AccountHolder) || account.AccountRole.Equals(AccountRoleType.Administrator);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                IsLoading = false;
            }
        }
        protected async Task<bool> GetSubscriptionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                IsLoading = true;
                // The two access checks run one after the other. If the first throws,
                // ReportLinkVisible keeps its earlier value and the method returns false.
                PayablesEnabled = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Payables);
                ReportLinkVisible = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.AccountingHome_ReportLink);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Item1 is the entry's Name and Item2 its Enabled flag, both taken when the entry's
        /// AcceptCommand ran. Disabled entries are ignored, and names other than the three
        /// constants match no case and do nothing.
        /// </summary>
        public void ItemSelected(Tuple<String, Boolean> tuple)
        {
            if (!tuple.Item2)
                return;

            switch (tuple.Item1)
            {
                case Invoices:
                    ViewInvoicesCommand.Execute(null);
                    break;
                case Payables:
                    ViewPayablesCommand.Execute(null);
                    break;
                case Statements:
                    ViewStatementsCommand.Execute(null);
                    break;
            }

        }
        #endregion
    }
}
