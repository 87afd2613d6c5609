/*
 * Drives a tech selection screen for one estimate. It loads the estimate's techs into TechAccounts
 * and exposes a filtered list of selectable wrappers. On save, it turns the selected techs into
 * CommissionTech records, split between the static NewTechCommissions and ExistingTechCommissions
 * lists. Initialize must run before RegisterObservables, because the count property subscribes to
 * TechAccounts. LoadAsync preselects and locks techs that are already assigned, and SaveAsync uses
 * that lock to tell existing assignments from new ones while dividing rates among the selected
 * techs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FluentValidation;
using ValroNix.MobileCore.ViewModels;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Commissions;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Techs
{
    public class TechAccountList : ViewModelBase<TechAccountList>
    {
        public TechAccountList(int estimateId)
        {
            EstimateId = estimateId;
        }
        
        /// <summary>
        /// These lists are static, so they outlive this view model and are shared by every
        /// instance. LoadAsync clears both and SaveAsync appends to them, so saving twice without a
        /// reload adds each selected tech again.
        /// </summary>
        public static List<CommissionTech> NewTechCommissions = new List<CommissionTech>();
        public static List<CommissionTech> ExistingTechCommissions = new List<CommissionTech>();
        
        #region Attributes
        private int _estimateId;
        public int EstimateId
        {
            get { return _estimateId; }
            set { this.RaiseAndSetIfChanged(ref _estimateId, value); }
        }
        
        private string _filter;
        public string Filter
        {
            get { return _filter; }
            set { this.RaiseAndSetIfChanged(ref _filter, value); }
        }
        
        private ObservableAsPropertyHelper<int> _techAccountCount;
        public int TechAccountCount { get { return _techAccountCount.Value; } }
        #endregion

        /// <summary>
        /// A null or empty Filter keeps every tech. Otherwise a tech is kept when the filter
        /// appears, ignoring case, inside any non-null first name, last name, email, cell phone or
        /// other phone, so "smi" keeps a tech whose last name is "Smith".
        /// </summary>
        private bool FilterTechAccounts(EstimateTech x)
        {
            if (string.IsNullOrEmpty(Filter))
            {
                return true;
            }

            if ((x.FirstName != null && x.FirstName.Contains(Filter, StringComparison.OrdinalIgnoreCase))
                || (x.LastName != null && x.LastName.Contains(Filter, StringComparison.OrdinalIgnoreCase))
                || (x.EmailAddress != null && x.EmailAddress.Contains(Filter, StringComparison.OrdinalIgnoreCase))
                || (x.CellPhone != null && x.CellPhone.Contains(Filter, StringComparison.OrdinalIgnoreCase))
                || (x.OtherPhone != null && x.OtherPhone.Contains(Filter, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return false;
        }
        
        #region Properties
        public ReactiveList<EstimateTech> TechAccounts { get; private set; }
        public IReactiveDerivedList<SelectableViewModel<EstimateTech>> SelectableFilteredTechAccounts { get; private set; }
        public IReactiveDerivedList<SelectableViewModel<EstimateTech>> SelectedTechAccounts { get; private set; }

        protected override void Initialize()
        {
            TechAccounts = new ReactiveList<EstimateTech>();

            // Each EstimateTech that passes FilterTechAccounts is wrapped unselected, and every
            // change of Filter signals a reset so the filter is applied again.
            SelectableFilteredTechAccounts = TechAccounts.CreateDerivedCollection(
                x => new SelectableViewModel<EstimateTech>(x, false),
                x => this.FilterTechAccounts(x),
                signalReset: this.WhenAnyValue(vm => vm.Filter));



            // Narrows the filtered wrappers to those with IsSelected set, so techs hidden by the
            // filter never appear here.
            SelectedTechAccounts = SelectableFilteredTechAccounts.CreateDerivedCollection(
                x => x,
                x => x.IsSelected,
                signalReset: this.WhenAnyValue(vm => vm.SelectableFilteredTechAccounts.ItemChanged));

            // Turns on item change tracking for the wrappers, which the ItemChanged stream used
            // above depends on.
            SelectableFilteredTechAccounts.ChangeTrackingEnabled = true;
        }        
        public override string Title
        {
            get { return "Select Techs"; }
        }
        #endregion
        
        #region Validation
        public override AbstractValidator<TechAccountList> Validator
        {
            get { return null; }
        }
        #endregion
        
        #region Commands & Observers
        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<bool> SaveCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> NavigateToTechCommissionListCommand { get; private set; }
        
        protected override void RegisterObservables()
        {
            this.LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await this.LoadAsync());
            this.SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await this.SaveAsync(true));
            // Both navigation commands finish at once with Unit, and any navigation comes from
            // whatever subscribes to them.
            this.NavigateBackCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(Unit.Default); });
            this.NavigateToTechCommissionListCommand = ReactiveCommand.CreateAsyncTask(_ => { return Task.FromResult(Unit.Default); });

            // Relies on TechAccounts having been created in Initialize, and TechAccountCount
            // follows the count of the unfiltered list.
            this.TechAccounts.CountChanged.ToProperty(this, vm => vm.TechAccountCount, out _techAccountCount);
        }
        
#endregion
        #region Commands
        protected async Task<bool> LoadAsync(CancellationToken cancellationToken = default (CancellationToken))
        {
            try
            {
                this.IsLoading = true;

                // The lists are cleared before the fetch, so a load that fails or returns null
                // still leaves both shared lists empty.
                NewTechCommissions.Clear();
                ExistingTechCommissions.Clear();
                
                var techAccounts = await ValroNixRepository.Current.LoadEstimateTechs(EstimateId, cancellationToken);
                
                // On a null result the current TechAccounts stay untouched and the load reports
                // false.
                if(techAccounts == null)
                {
                    return false;
                }

                // Suppressing notifications turns the clear and the add into one reset rather than
                // one event per tech.
                using (TechAccounts.SuppressChangeNotifications())
                {
                    TechAccounts.Clear();
                    TechAccounts.AddRange(techAccounts);
                }

                // Already-assigned techs start selected and cannot be unselected, and SaveAsync
                // relies on this pairing of IsSelected and SelectionEnabled to tell existing techs
                // from new ones. Only techs passing the current filter are visited.
                foreach(var item in this.SelectableFilteredTechAccounts)
                {
                    item.IsSelected = item.ViewModel.IsAssigned;
                    item.SelectionEnabled = !item.ViewModel.IsAssigned;
                }

                return true;
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        protected async Task<bool> SaveAsync(bool navigateNext = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                this.IsLoading = true;
               
                // When nothing is selected among the visible techs, no commissions are built and
                // the save reports false; every count below likewise ignores selected techs hidden
                // by the filter.
                if (!SelectableFilteredTechAccounts.Any(x => x.IsSelected)) // no techs assigned
                {
                    return false;
                }
                
                // Groups every selected tech that has a role by that role, counting percent-rate
                // and flat-rate techs alike, and TechRate reads the repair-technician group from
                // it.
                var countOfFlatRateTechInRoles = this.SelectableFilteredTechAccounts.Where(o => o.ViewModel.Role.HasValue && o.IsSelected).GroupBy(o => o.ViewModel.Role).Select(group => new { Role = group.Key, Count = group.Count() });
                // Percent-rate selections are counted separately for repair technicians and for
                // everyone else, with roleless techs falling in the second group.
                var riPercentRateCount = this.SelectableFilteredTechAccounts.Where(o => o.ViewModel.Role == ProjectSiteRoleType.RepairTechnician && o.IsSelected && o.ViewModel.IsTechRatePercent).Count();
                var otherPercentRateCount = this.SelectableFilteredTechAccounts.Where(o => o.ViewModel.Role != ProjectSiteRoleType.RepairTechnician && o.IsSelected && o.ViewModel.IsTechRatePercent).Count();

                // Splits the work evenly among the percent-rate techs on the same side, rounded to
                // four places: two repair technicians get 0.5 each and three get 0.3333. The
                // selected percent-rate tech is itself counted, so the divisor is at least one.
                double WorkPercent(ProjectSiteRoleType? role)
                {
                    if (role == ProjectSiteRoleType.RepairTechnician) return Math.Round((double) 1 / riPercentRateCount, 4);
                    return Math.Round((double) 1 / otherPercentRateCount, 4);
                }

                // Percent rates pass through unchanged, while a flat rate is divided among the
                // selected techs who share it, and a missing rate becomes 0.
                double TechRate(EstimateTech techAccount)
                {
                    double result = techAccount.TechRate ?? 0;

                    if (!techAccount.IsTechRatePercent)
                    {
                        if (techAccount.Role == ProjectSiteRoleType.RepairTechnician)
                        {
                            // The tech is selected and has this role, so its group exists; a flat
                            // rate of 300 with three selected repair technicians gives 100 each.
                            var count = countOfFlatRateTechInRoles.First(g => g.Role == techAccount.Role).Count;
                            result = result / count;
                        }
                        else
                        {
                            // Counts every selected non-repair tech, roleless ones included, so the
                            // selected tech itself keeps this above zero.
                            var count = this.SelectableFilteredTechAccounts.Count(o => o.IsSelected && o.ViewModel.Role != ProjectSiteRoleType.RepairTechnician);
                            result = result / count;
                        }
                    }

                    return result;
                }
                
                // Selected but locked wrappers are the techs LoadAsync found already assigned, and
                // they receive only rate and role.
                foreach(var item in this.SelectableFilteredTechAccounts.Where(x => x.IsSelected && !x.SelectionEnabled).ToList())
                {
                    ExistingTechCommissions.Add(new CommissionTech()
                    {
                        AccountId = item.ViewModel.AccountId,
                        EstimateId = this.EstimateId,
                        TechRate = TechRate(item.ViewModel),
                        IsTechRatePercent = item.ViewModel.IsTechRatePercent,
                        Role = item.ViewModel.Role
                    });
                }
                
                // Selected wrappers that are still selectable are newly chosen techs, and they
                // also carry names and a work share, which is 0 for flat-rate techs.
                var newTechCommissionAccounts = this.SelectableFilteredTechAccounts.Where(x => x.IsSelected && x.SelectionEnabled).ToList();
                
                if(newTechCommissionAccounts != null && newTechCommissionAccounts.Any())
                {
                    foreach(var item in newTechCommissionAccounts)
                    {
                        NewTechCommissions.Add(new CommissionTech()
                        {
                            AccountId = item.ViewModel.AccountId,
                            EstimateId = this.EstimateId,
                            WorkCompletedPercent = item.ViewModel.IsTechRatePercent ? WorkPercent(item.ViewModel.Role) : 0,
                            AccountFirstName = item.ViewModel.FirstName,
                            AccountLastName = item.ViewModel.LastName,
                            Role = item.ViewModel.Role,
                            TechRate = TechRate(item.ViewModel),
                            IsTechRatePercent = item.ViewModel.IsTechRatePercent
                        });
                    }
                }
                
                // Navigation fires only after both lists are filled, so subscribers see the
                // finished records.
                if (navigateNext)
                    this.NavigateToTechCommissionListCommand.Execute(null);

                return true;
            }
            finally
            {
                this.IsLoading = false;
            }
        }
        #endregion
    }
}
