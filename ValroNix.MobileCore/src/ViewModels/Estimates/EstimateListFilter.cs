using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Humanizer;
using ReactiveUI;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    /// <summary>
    /// The estimate list's filter, shared by every estimate list through Instance so that it is
    /// kept while the user moves between screens. Reset drops it, and the next use starts with an
    /// empty filter. The filter screen edits Filter directly; the project and site are picked on
    /// EstimateListProjectSiteFilter and reach Filter when ApplyCommand runs.
    /// </summary>
    public class EstimateListFilter : ViewModelBase<EstimateListFilter>
    {
        /// <summary>
        /// A status the filter offers: its label and the value of its enum member.
        /// </summary>
        public class FilterStatus
        {
            public FilterStatus(string key, int value)
            {
                Key = key;
                Value = value;
            }

            public string Key { get; }

            public int Value { get; }
        }

        const string DateFieldFormat = "MMMM d, yyyy";

        static EstimateListFilter _instance;

        public static EstimateListFilter Instance => _instance ?? (_instance = new EstimateListFilter());

        public static void Reset()
        {
            _instance = null;
        }

        public EstimateFilter Filter { get; private set; }

        public EstimateListProjectSiteFilter EstimateListProjectSiteFilter { get; private set; }

        public ReactiveList<FilterStatus> InvoiceStatuses { get; private set; }

        public ReactiveList<FilterStatus> RepairOperationStatuses { get; private set; }

        public ReactiveList<Account> Estimators { get; private set; }

        private string _fromDateField;
        /// <summary>
        /// Filter.FromDate as the date field shows it; empty when there is no date.
        /// </summary>
        public string FromDateField
        {
            get { return _fromDateField; }
            set { this.RaiseAndSetIfChanged(ref _fromDateField, value); }
        }

        private string _toDateField;
        public string ToDateField
        {
            get { return _toDateField; }
            set { this.RaiseAndSetIfChanged(ref _toDateField, value); }
        }

        private bool _repairOrderStatusVisible;
        public bool RepairOrderStatusVisible
        {
            get { return _repairOrderStatusVisible; }
            set { this.RaiseAndSetIfChanged(ref _repairOrderStatusVisible, value); }
        }

        private bool _projectSiteVisible;
        public bool ProjectSiteVisible
        {
            get { return _projectSiteVisible; }
            set { this.RaiseAndSetIfChanged(ref _projectSiteVisible, value); }
        }

        private ObservableAsPropertyHelper<string> _projectAndSiteFiltersFormatted;
        /// <summary>
        /// The project and sites picked on EstimateListProjectSiteFilter, e.g. "Harbor Mall - North
        /// Lot, South Lot"; only the project when no site is picked, empty without a project.
        /// </summary>
        public string ProjectAndSiteFiltersFormatted => _projectAndSiteFiltersFormatted.Value ?? string.Empty;

        public override string Title => Strings.EstimateFilter_Title;

        public override AbstractValidator<EstimateListFilter> Validator => null;

        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> ApplyCommand { get; private set; }

        public ReactiveCommand<Unit> FilterProjectSiteCommand { get; private set; }

        public ReactiveCommand<Unit> PresentProjectSiteFilterCommand { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            Filter = new EstimateFilter();
            EstimateListProjectSiteFilter = new EstimateListProjectSiteFilter();

            InvoiceStatuses = StatusesOf<InvoiceFilterStatusType>();
            RepairOperationStatuses = StatusesOf<ROStatusType>();
            Estimators = new ReactiveList<Account>();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());

            // The project and sites picked on the project/site screen become the filter's request
            // values; the sites are replaced in place, as EstimateList.SetProjectSiteFilter does.
            ApplyCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                if (Filter.IsFilteringProjectSite)
                {
                    var project = EstimateListProjectSiteFilter.ProjectFilter;
                    Filter.ProjectId = project != null && project.ProjectId > 0 ? project.ProjectId : (int?)null;

                    Filter.SiteIds.Clear();
                    foreach (var site in EstimateListProjectSiteFilter.SiteFilters)
                        Filter.SiteIds.Add(site.SiteId);
                }

                return await Task.FromResult(Unit.Default);
            });

            FilterProjectSiteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                await PresentProjectSiteFilterCommand.ExecuteAsync();

                return await Task.FromResult(Unit.Default);
            });

            PresentProjectSiteFilterCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            // The date fields follow the filter's dates, so turning date filtering off (which
            // clears the dates) empties them too.
            this.WhenAnyValue(x => x.Filter.FromDate)
                .Subscribe(date => FromDateField = FormatDate(date));
            this.WhenAnyValue(x => x.Filter.ToDate)
                .Subscribe(date => ToDateField = FormatDate(date));

            Observable.CombineLatest(
                    this.WhenAnyValue(x => x.EstimateListProjectSiteFilter.ProjectFilter),
                    EstimateListProjectSiteFilter.SiteFilters.Changed.Select(_ => Unit.Default).StartWith(Unit.Default),
                    (project, _) => FormatProjectAndSites(project, EstimateListProjectSiteFilter.SiteFilters))
                .ToProperty(this, vm => vm.ProjectAndSiteFiltersFormatted, out _projectAndSiteFiltersFormatted);
        }

        /// <summary>
        /// Reads which filter sections the subscription plan offers and lists the estimators.
        /// </summary>
        async Task<bool> LoadAsync()
        {
            try
            {
                IsLoading = true;

                RepairOrderStatusVisible = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_EstimateListFilter_RepairOrderFilter);
                ProjectSiteVisible = await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates_EstimateListFilter_ProjectSiteFilter);

                var estimators = await ValroNixRepository.Current.LoadDistinctEstimators(CancellationToken);

                using (Estimators.SuppressChangeNotifications())
                {
                    Estimators.Clear();
                    Estimators.AddRange(estimators);
                }

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        static ReactiveList<FilterStatus> StatusesOf<TEnum>() where TEnum : struct, Enum
        {
            return new ReactiveList<FilterStatus>(Enum.GetValues<TEnum>()
                .Select(status => new FilterStatus(status.ToString().Humanize(LetterCasing.Title), Convert.ToInt32(status))));
        }

        static string FormatDate(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString(DateFieldFormat) : string.Empty;
        }

        static string FormatProjectAndSites(Project project, IEnumerable<Site> sites)
        {
            if (project == null || string.IsNullOrEmpty(project.Name))
                return string.Empty;

            var siteNames = string.Join(", ", sites.Select(s => s.Name));

            return string.IsNullOrEmpty(siteNames) ? project.Name : "{0} - {1}".FormatWith(project.Name, siteNames);
        }
    }
}
