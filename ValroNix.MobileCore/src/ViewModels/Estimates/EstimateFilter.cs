/*
 * Holds the criteria for filtering estimates as reactive properties, grouped into date, invoice
 * status, repair order status, estimator, project/site and supplement. Each group has an on/off
 * flag, and every group except supplement also holds values. Subscriptions made in
 * RegisterObservables clear a group's values whenever its flag turns off. IsFiltering is derived
 * from the six flags and is true while any of them is on. The project/site reset calls
 * SiteIds.Clear(), so SiteIds must already hold a list when that subscription is made.
 */
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.Models;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public class EstimateFilter : ViewModelBase<EstimateFilter>
    {
        private bool _isFilteringDate;
        public bool IsFilteringDate
        {
            get { return _isFilteringDate; }
            set { this.RaiseAndSetIfChanged(ref _isFilteringDate, value); }
        }

        private DateTime? _fromDate;
        public DateTime? FromDate
        {
            get { return _fromDate; }
            set { this.RaiseAndSetIfChanged(ref _fromDate, value); }
        }

        private DateTime? _toDate;
        public DateTime? ToDate
        {
            get { return _toDate; }
            set { this.RaiseAndSetIfChanged(ref _toDate, value); }
        }

        private bool _isFilteringInvoiceStatus;
        public bool IsFilteringInvoiceStatus
        {
            get { return _isFilteringInvoiceStatus; }
            set { this.RaiseAndSetIfChanged(ref _isFilteringInvoiceStatus, value); }
        }

        private InvoiceFilterStatusType? _invoiceStatus;
        public InvoiceFilterStatusType? InvoiceStatus
        {
            get { return _invoiceStatus; }
            set { this.RaiseAndSetIfChanged(ref _invoiceStatus, value); }
        }

        private bool _isFilteringRepairOrderStatus;
        public bool IsFilteringRepairOrderStatus
        {
            get { return _isFilteringRepairOrderStatus; }
            set { this.RaiseAndSetIfChanged(ref _isFilteringRepairOrderStatus, value); }
        }

        private ROStatusType? _repairOrderStatus;
        public ROStatusType? RepairOrderStatus
        {
            get { return _repairOrderStatus; }
            set { this.RaiseAndSetIfChanged(ref _repairOrderStatus, value); }
        }

        private bool _isFilteringEstimator;
        public bool IsFilteringEstimator
        {
            get { return _isFilteringEstimator; }
            set { this.RaiseAndSetIfChanged(ref _isFilteringEstimator, value); }
        }

        private Account _estimator;
        public Account Estimator
        {
            get { return _estimator; }
            set { this.RaiseAndSetIfChanged(ref _estimator, value); }
        }

        private bool _isFilteringProjectSite;
        public bool IsFilteringProjectSite
        {
            get { return _isFilteringProjectSite; }
            set { this.RaiseAndSetIfChanged(ref _isFilteringProjectSite, value); }
        }

        private int? _projectId;
        public int? ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        /// <summary>
        /// Clearing this list in place raises no property change notification; only assigning a
        /// different list does.
        /// </summary>
        private IList<int> _siteIds;
        public IList<int> SiteIds
        {
            get { return _siteIds; }
            set { this.RaiseAndSetIfChanged(ref _siteIds, value); }
        }

        private string _projectSiteField;
        public string ProjectSiteField
        {
            get { return _projectSiteField; }
            set { this.RaiseAndSetIfChanged(ref _projectSiteField, value); }
        }

        /// <summary>
        /// This flag has no value property of its own and only feeds IsFiltering.
        /// </summary>
        private bool _isFilteringSupplement;
        public bool IsFilteringSupplement
        {
            get { return _isFilteringSupplement; }
            set { this.RaiseAndSetIfChanged(ref _isFilteringSupplement, value); }
        }

        /// <summary>
        /// Set through ToProperty in RegisterObservables, so IsFiltering is read-only and follows
        /// the flags without a setter.
        /// </summary>
        private ObservableAsPropertyHelper<bool> _isFiltering;
        public bool IsFiltering { get { return _isFiltering.Value; } }

        public override string Title
        {
            get { return Strings.EstimateFilter_Title; }
        }
        public override AbstractValidator<EstimateFilter> Validator
        {
            get { return null; }
        }

        public EstimateFilter() { }

        protected override void Initialize()
        {
            base.Initialize();

            // Starts empty rather than null because the project/site reset calls Clear() on it.
            SiteIds = new List<int>();
        }

        protected override void RegisterObservables()
        {
            // WhenAnyValue emits the current value on subscription, so each reset runs once at
            // setup while its flag is still false, and again every time the flag changes to false.
            // Setting a value never turns its flag on.
            this.WhenAnyValue(vm => vm.IsFilteringDate).Subscribe((isFiltering) =>
            {
                if (!isFiltering)
                {
                    // The chained assignment nulls ToDate first and then gives FromDate the same
                    // null, so turning IsFilteringDate off empties both ends of the range.
                    FromDate = ToDate = null;
                }
            });
            this.WhenAnyValue(vm => vm.IsFilteringInvoiceStatus).Subscribe((isFiltering) =>
            {
                if (!isFiltering)
                {
                    InvoiceStatus = null;
                }
            });
            this.WhenAnyValue(vm => vm.IsFilteringRepairOrderStatus).Subscribe((isFiltering) =>
            {
                if (!isFiltering)
                {
                    RepairOrderStatus = null;
                }
            });
            this.WhenAnyValue(vm => vm.IsFilteringProjectSite).Subscribe((isFiltering) =>
            {
                if (!isFiltering)
                {
                    // Only the values are reset. SiteIds keeps the same list instance and is
                    // emptied in place.
                    ProjectId = null;
                    ProjectSiteField = null;
                    SiteIds.Clear();
                }
            });
            this.WhenAnyValue(vm => vm.IsFilteringEstimator).Subscribe((isFiltering) =>
            {
                if (!isFiltering)
                {
                    Estimator = null;
                }
            });

            // CombineLatest emits only after all six sources have produced a value. That happens
            // at once here because WhenAnyValue emits on subscription, so IsFiltering starts
            // false. For example, if only IsFilteringSupplement is true, the OR of the six flags
            // is true. Turning that flag off makes it false again.
            Observable.CombineLatest(this.WhenAnyValue(vm => vm.IsFilteringDate),
                this.WhenAnyValue(vm => vm.IsFilteringInvoiceStatus),
                this.WhenAnyValue(vm => vm.IsFilteringProjectSite),
                this.WhenAnyValue(vm => vm.IsFilteringRepairOrderStatus),
                this.WhenAnyValue(vm => vm.IsFilteringSupplement),
                this.WhenAnyValue(vm => vm.IsFilteringEstimator),
                (d, e, p, r, s, es) => d || e || p || r || s || es)
                .ToProperty(this, vm => vm.IsFiltering, out _isFiltering);
        }
    }
}
