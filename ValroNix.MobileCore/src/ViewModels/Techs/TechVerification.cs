/*
 * Backs a confirmation step that assigns a set of chosen estimates to one tech and records that
 * tech's commission on each. The constructor copies the estimates into vehicle rows for display
 * and an id list for saving, and decides whether a payment type choice applies. DoneCommand then
 * marks each estimate's commission type as Tech with the chosen payment type. Only if that
 * succeeds does it save one commission record per estimate, reporting the outcome as a bool.
 */
using System;
using System.Linq;
using EightBot.BigBang.ViewModel;
using ReactiveUI;
using System.Threading.Tasks;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Vehicles;
using System.Reactive.Linq;
using System.Collections.Generic;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.Techs
{
    public class TechVerification : ViewModelBase<TechVerification>
    {
        private Account _techAccount;

        public Account TechAccount { get { return _techAccount; } set { this.RaiseAndSetIfChanged(ref _techAccount, value); } }

        private PaymentType _paymentType;
        public PaymentType PaymentType { get { return _paymentType; } set { this.RaiseAndSetIfChanged(ref _paymentType, value); } } //Only applicable if the estimate hasn't been entered in the portal 

        private bool _showPaymentTypeSelection;
        /// <summary>
        /// Whether the payment type selection should show/ is applicable. True if none of the selected vehicles has a corresponding site in the portal.
        /// </summary>
        public bool ShowPaymentTypeSelection { get { return _showPaymentTypeSelection; } set { this.RaiseAndSetIfChanged(ref _showPaymentTypeSelection, value); } }

        /// <summary>
        /// Starts at the vehicle count set in the constructor and then follows later changes to the
        /// list.
        /// </summary>
        private ObservableAsPropertyHelper<int> _vehicleCount;
        public int VehicleCount { get { return _vehicleCount.Value; } }


        private ObservableAsPropertyHelper<string> _techName;
        public string TechName { get { return _techName.Value; } }


        public ReactiveList<int> EstimateIds
        {
            get;
            private set;
        }
        public ReactiveList<Vehicle> Vehicles
        {
            get;
            private set;
        }

        public override string Title
        {
            get
            {
                return "Verification";
            }
        }

        public override AbstractValidator<TechVerification> Validator
        {
            get
            {
                return null;
            }
        }

        public ReactiveCommand<System.Reactive.Unit> LoadCommand { get; private set; }
        public ReactiveCommand<bool> DoneCommand { get; private set; }

        public TechVerification(Account techAccount, IEnumerable<EstimateListSummary> estimates)
        {
            TechAccount = techAccount;

            Vehicles = new ReactiveList<Vehicle>();
            // Only make, model and year are carried over from each summary; these vehicles are
            // display rows built here, not loaded records.
            Vehicles.AddRange(estimates.Select(e => new Vehicle() { Make = e.VehicleMake, Model = e.VehicleModel, Year = e.VehicleYear }));
            _vehicleCount = Vehicles.CountChanged.StartWith(Vehicles.Count).ToProperty(this, vm => vm.VehicleCount, Vehicles.Count);

            EstimateIds = new ReactiveList<int>();
            // One id per estimate, in the same order as the vehicles; these are the ids
            // DoneCommand sends to the repository.
            EstimateIds.AddRange(estimates.Select(e => e.Id));

            ShowPaymentTypeSelection = !estimates.Any(o => o.SiteId.HasValue); //If there's any estimate in the array that has a site, don't add a shop
        }

        protected override void Initialize()
        {

        }

        protected override void RegisterObservables()
        {
            // Nothing needs loading because all data arrives through the constructor, so the
            // command just completes.
            LoadCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(System.Reactive.Unit.Default)
            );

            DoneCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                try
                {
                    IsLoading = true;

                    // Each record uses the tech's own commission percent and a work-completed
                    // value of 1. For example, three estimate ids give three records that differ
                    // only in EstimateId.
                    var techCommissions = new List<TechCommission>();
                    foreach (var estimateId in EstimateIds)
                    {
                        techCommissions.Add(new TechCommission() { AccountId = TechAccount.AccountId, EstimateId = estimateId, CommissionPercent = TechAccount.CommissionPercent, WorkCompletedPercent = 1 });
                    }

                    // The commission type update runs first. A null result returns false before
                    // anything is saved, so commission records are written only after the
                    // estimates have been updated.
                    var updated = await ValroNixRepository.Current.UpdateEstimatesCommissionTypeAsync(EstimateIds, CommissionType.Tech, paymentType: PaymentType, cancellationToken: CancellationToken);

                    if (updated == null)
                        return false;

                    // The command's result is whatever the save reports. Exceptions from either
                    // call are not caught here; the finally block only resets IsLoading.
                    return await ValroNixRepository.Current.SaveTechCommissions(techCommissions, CancellationToken);
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // Falls back to an empty string when there is no account or the account has no name,
            // so the view never receives null.
            _techName = this.WhenAnyValue(x => x.TechAccount).Select(x => x?.Name != null ? x.Name : string.Empty).ToProperty(this, vm => vm.TechName, string.Empty);
        }
    }
}
