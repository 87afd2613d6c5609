/*
 * A settings screen for the account's billing rates and rate matrix choice. LoadCommand gathers
 * the account role, two subscription access flags and the list of rate matrices, then copies the
 * user's account into Account. SaveCommand sends the rates back and either navigates away or
 * raises an error. A derived property tracks where the chosen matrix sits in the displayed list,
 * so a picker can show it. IsValid follows the rate fields and IsLoading through
 * ManageRatesValidator.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;
using FluentValidation;
using ReactiveUI;
using ValroNix.Models;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Validators.Settings;
using EightBot.BigBang.ViewModel;
using EightBot.BigBang.Extensions;

namespace ValroNix.MobileCore.ViewModels.Settings
{
    public class ManageRates : ViewModelBase<ManageRates>
    {
        private readonly ManageRatesValidator _validator = new ManageRatesValidator();

        private Account _account;
        private AccountRoleType _accountRole;
        private bool _accountingAccess;
        private bool _canChangeStartingInvoiceNumber;
        private bool _canChangeStartingQuoteNumber;

        /// <summary>
        /// Backing helper for the list position of Account.RateMatrixId, derived in
        /// RegisterObservables.
        /// </summary>
        private ObservableAsPropertyHelper<int> _selectedRateMatrixIdIndexInRateMatriciesForDisplay;

        public override string Title { get { return Strings.Settings_ManageRates_Title; } }

        public override AbstractValidator<ManageRates> Validator { get { return _validator; } }

        public Account Account
        {
            get { return _account; }
            set { this.RaiseAndSetIfChanged(ref _account, value); }
        }

        public AccountRoleType AccountRole
        {
            get { return _accountRole; }
            set { this.RaiseAndSetIfChanged(ref _accountRole, value); }
        }

        public bool AccountingAccess
        {
            get { return _accountingAccess; }
            set { this.RaiseAndSetIfChanged(ref _accountingAccess, value); }
        }

        public bool CanChangeStartingInvoiceNumber
        {
            get { return _canChangeStartingInvoiceNumber; }
            set { this.RaiseAndSetIfChanged(ref _canChangeStartingInvoiceNumber, value); }
        }

        public bool CanChangeStartingQuoteNumber
        {
            get { return _canChangeStartingQuoteNumber; }
            set { this.RaiseAndSetIfChanged(ref _canChangeStartingQuoteNumber, value); }
        }

        public ReactiveList<RateMatrix.RateMatrix> RateMatriciesForDisplay { get; private set; }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> SaveCommand { get; private set; }

        public int SelectedRateMatrixIdIndexInRateMatriciesForDisplay { get { return _selectedRateMatrixIdIndexInRateMatriciesForDisplay.Value; } }

        protected override void Initialize()
        {
            this.Account = new Account();
            RateMatriciesForDisplay = new ReactiveList<RateMatrix.RateMatrix>();
        }

        protected override void RegisterObservables()
        {
            // Recomputes on every change to Account.RateMatrixId and on every list change.
            // StartWith makes it emit once before the list ever changes. FindIndex returns -1 when
            // no matrix matches. For example, with matrices whose ids are 5 then 9 and
            // RateMatrixId 9, the index is 1.
            this.WhenAnyValue(vm => vm.Account.RateMatrixId).CombineLatest(RateMatriciesForDisplay.Changed.Select(change => Unit.Default).StartWith(Unit.Default), (rateMatrixId, rmfd) => RateMatriciesForDisplay.FindIndex(rm => rm.RateMatrixId.Equals(rateMatrixId))).ToProperty(this, vm => vm.SelectedRateMatrixIdIndexInRateMatriciesForDisplay, out _selectedRateMatrixIdIndexInRateMatriciesForDisplay);

            LoadCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();

                    var account = await ValroNixRepository.Current.GetCurrentAccountAsync();
                    AccountRole = account.AccountRole;
                    // Accounting access is granted only to the Owner role.
                    AccountingAccess = AccountRole == AccountRoleType.Owner;

                    var lockStartingInvoiceNumber = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Settings_AppDefaults_InvoiceStartingNumber);
                    // Each subscription access result is copied straight into the matching "can
                    // change starting number" flag.
                    CanChangeStartingInvoiceNumber = lockStartingInvoiceNumber;

                    var lockStartingQuoteNumber = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Settings_AppDefaults_QuoteStartingNumber);
                    CanChangeStartingQuoteNumber = lockStartingQuoteNumber;

                    var rateMatricies = await ValroNixRepository.Current.LoadRateMatriciesAsync(cancellationTokenSource.Token);

                    var accountProfile = await ValroNixRepository.Current.GetUserAccountAsync(cancellationTokenSource.Token);

                    // The account is remapped into the existing Account object. Its RateMatrixId
                    // changes here, before the list is refilled, so the index can briefly be -1
                    // until the list update below.
                    if (accountProfile != null)
                        this.Account.Remap(accountProfile);

                    // Suppressing notifications batches the clear and refill instead of raising a
                    // change per item. The index is recomputed from the list's Changed stream.
                    using (RateMatriciesForDisplay.SuppressChangeNotifications())
                    {
                        RateMatriciesForDisplay.Clear();
                        RateMatriciesForDisplay.AddRange(rateMatricies);
                    }
                }
                finally
                {
                    IsLoading = false;
                }
            });

            SaveCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();

                    // Saves the whole Account, including rates, tax settings and matrix choice.
                    var result = await ValroNixRepository.Current.SaveAccountRatesAsync(this.Account, cancellationTokenSource.Token);

                    if (result)
                    {
                        NavigateBackCommand.Execute(null);
                        return;
                    }

                    // Reached only when the save returns false. It reports the rate update failure
                    // through UserError and stays on the screen.
                    UserError.Throw(Strings.Exception_UpdatingRatesFailed);
                }
                finally
                {
                    IsLoading = false;
                }
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(async _ => await Task.FromResult(Unit.Default));

            // Watches labor, paint labor, PM and tax rates, the matrix id, TaxLabor and IsLoading.
            // Any change reruns the full validator on this. IsValid is false while loading.
            this.WhenAnyValue(mr => mr.Account.LaborRate, mr => mr.Account.PaintLaborRate, mr => mr.Account.PMRate, mr => mr.Account.RateMatrixId, mr => mr.Account.TaxRate, tl => tl.Account.TaxLabor, l => l.IsLoading, (dlr, dplr, dpmr, dm, dtr, tl, isLoading) => !isLoading && _validator.Validate(this).IsValid).ToProperty(this, v => v.IsValid, out _isValid);
        }
    }
}
