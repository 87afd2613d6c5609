/*
 * Drives the screen for creating or editing a single site within a project. The constructor stores
 * the project and site ids on Site. LoadCommand fills Site from the repository when the id is
 * positive. SaveCommand validates and saves Site, then fires ViewSiteCommand for a new site or
 * NavigateBackCommand for an existing one. A typed or loaded address triggers
 * SearchForLocationCommand after a pause, and choosing a site type sets Site.IsRetail.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using Newtonsoft.Json;
using ValroNix.API.Client;
using ValroNix.MobileCore.Extensions;
using ReactiveUI;
using Humanizer;

namespace ValroNix.MobileCore.ViewModels.Sites
{
    public class AddEditSite : ViewModelBase<AddEditSite>
    {
        private Site _site;
        private string _searchString;
        private bool _isSearching;
        private bool _isSaving;
        private ObservableAsPropertyHelper<string> _title;

        private static readonly TimeSpan SearchDelay = TimeSpan.FromSeconds(1);

        public Site Site
        {
            get { return _site; }
            set { this.RaiseAndSetIfChanged(ref _site, value); }
        }

        public string SearchString
        {
            get { return _searchString; }
            set { this.RaiseAndSetIfChanged(ref _searchString, value); }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set { this.RaiseAndSetIfChanged(ref _isSearching, value); }
        }

        public bool IsSaving
        {
            get { return _isSaving; }
            set { this.RaiseAndSetIfChanged(ref _isSaving, value); }
        }
        
        public override string Title => _title.Value;
        public int SiteTypeIndex
        {
            get { return _siteTypeIndex; }
            set { this.RaiseAndSetIfChanged(ref _siteTypeIndex, value); }
        }
        public override AbstractValidator<AddEditSite> Validator => null;

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<bool> SaveCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> ViewSiteCommand { get; private set; }
        public ReactiveCommand<string> SearchForLocationCommand { get; private set; }
        public ReactiveCommand<Unit> ZoomToLocationCommand { get; private set; }

        /// <summary>
        /// A site type can be chosen only while the site is new (SiteId 0); this value is computed
        /// on each read and raises no change notification of its own.
        /// </summary>
        public bool ShowSiteTypeSelection => Site.SiteId == 0;

        /// <summary>
        /// Starts at -1, meaning no type chosen; the IsRetail subscription ignores negatives and
        /// SaveAsync refuses a new site while it stays -1.
        /// </summary>
        private int _siteTypeIndex = -1;

        /// <summary>
        /// Writes the ids onto Site, so Site must already be non-null when the constructor body
        /// runs; a siteId of 0 marks a new site.
        /// </summary>
        public AddEditSite(int projectId, int siteId = 0)
        {
            Site.ProjectId = projectId;
            Site.SiteId = siteId;
        }

        protected override void Initialize()
        {
            _site = new Site();
        }

        protected override void RegisterObservables()
        {
            // Follows Site.Name through the Site reference and falls back to the Site_Title string
            // when the name is null or empty, so an empty name shows Site_Title while "Depot"
            // shows "Depot".
            _title = this.WhenAnyValue(x => x.Site.Name).Select(name => string.IsNullOrEmpty(name) ? Values.Strings.Site_Title : name)
                .ToProperty(this, vm => vm.Title, Values.Strings.Site_Title);

            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync(CancellationToken));
            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await SaveAsync(CancellationToken));
            // These three commands do nothing but emit Unit; they act as signals, and any
            // navigation happens in whatever subscribes to them.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
            ViewSiteCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
            ZoomToLocationCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
            // Gives the address to search; the view looks it up and places it on the map.
            SearchForLocationCommand = ReactiveCommand.CreateAsyncTask(async address => await Task.FromResult((string)address));

            // The address is searched once typing pauses for SearchDelay.
            this.WhenAnyValue(x => x.SearchString)
                .Throttle(SearchDelay)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x => SearchForLocationCommand.Execute(x));

            // The first site type (0) is retail, the second wholesale.
            this.WhenAnyValue(x => x.SiteTypeIndex)
                .Where(x => x >= 0)
                .Subscribe(x => Site.IsRetail = x == 0);
        }

        protected async Task<bool> LoadAsync(CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;

                // Only an existing site (id above 0) is fetched; a new site returns true without a
                // repository call.
                if (Site.SiteId > 0)
                {
                    var site = await ValroNixRepository.Current.LoadSiteAsync(Site.SiteId, cancellationToken);
                    if (site == null)
                    {
                        return false;
                    }

                    // Site is not reassigned; the loaded values are applied to the existing
                    // instance through Remap.
                    Site.Remap(site);

                    // Setting the address feeds the throttled search, so one second later the
                    // loaded address is looked up for the map.
                    SearchString = Site.Address;
                }
				
                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }
        protected async Task<bool> SaveAsync(CancellationToken cancellationToken)
        {
            // A save already in progress makes this call return false without doing anything.
            if (IsSaving)
            {
                return false;
            }

            try
            {
                IsLoading = IsSaving = true;

                // Captured before saving because a successful save of a new site overwrites
                // SiteId, and the navigation choice below still needs the original state.
                var siteIdWasZero = Site.SiteId == 0;

                if (SiteTypeIndex < 0 && siteIdWasZero)
                {
                    await UserError.Throw("Please select a site type");
                    return true;
                }

                // Any validation failure is reported as a missing site name, whichever rule
                // failed.
                if (Site.Validator.Validate(Site).IsValid)
                {
                    var siteId = await ValroNixRepository.Current.SaveSiteAsync(Site, cancellationToken);
                    // Only a positive id counts as success; for a new site with SiteId 0 that gets
                    // 42 back, SiteId becomes 42 and ViewSiteCommand fires, while an existing site
                    // keeps its id and NavigateBackCommand fires.
                    if (siteId > 0)
                    {
                        if (Site.SiteId <= 0)
                        {
                            Site.SiteId = siteId;
                        }

                        if(siteIdWasZero)
                            ViewSiteCommand.Execute(null);
                        else
                            NavigateBackCommand.Execute(null);

                        return true;
                    }

                    await UserError.Throw("Failed to save site");

                    return false;
                }

                await UserError.Throw("You must enter a site name");

                return false;
            }
            finally
            {
                IsLoading = IsSaving = false;
            }
        }
    }
}
