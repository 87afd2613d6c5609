/*
 * Lets the user pick one project and any number of its sites as a filter. LoadCommand fills
 * AvailableProjects, optionally after the blank DefaultProject, and selects the current project
 * again. That selection loads the project's sites, trims SiteFilters to them and marks the matches
 * as selected. Each loaded site's ViewCommand is wired to SiteSelectedCommand, which toggles the
 * site in and out of SiteFilters. DoneCommand validates before it raises NavigateBackCommand, and
 * ResetCommand goes back to the blank or first project with no sites chosen. _locker guards
 * AvailableProjectSites and the selection flags, because that list is refilled on a worker thread.
 */
using System;
using System.Linq;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Humanizer;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Values;
using FluentValidation;
using ValroNix.MobileCore.ViewModels.Sites;
using System.Threading;
using System.Reactive.Concurrency;
using EightBot.BigBang.ViewModel;
using AutoMapper;
using EightBot.BigBang.Extensions;
using ValroNix.MobileCore.ViewModels.Projects;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public partial class EstimateListProjectSiteFilter : ViewModelBase<EstimateListProjectSiteFilter>
    {
        /// <summary>
        /// One shared instance, so the blank entry listed by LoadAsync and the project that Reset
        /// selects are the same object.
        /// </summary>
        public static readonly Project DefaultProject = new Project();

        Project _projectFilter;
        public Project ProjectFilter
        {
            get { return _projectFilter; }
            set { this.RaiseAndSetIfChanged(ref _projectFilter, value); }
        }
        /// <summary>
        /// The chosen sites; when the project changes, only the sites the new project also offers
        /// are kept.
        /// </summary>
        public ReactiveList<Site> SiteFilters { get; private set; }

        protected bool _sitesLoading;
        public bool SitesLoading
        {
            get { return _sitesLoading; }
            set { this.RaiseAndSetIfChanged(ref _sitesLoading, value); }
        }

        public ReactiveList<Project> AvailableProjects { get; private set; }
        public ReactiveList<Site> AvailableProjectSites { get; private set; }

        public IReactiveDerivedList<Project> SelectedProjects { get; private set; }
        public IReactiveDerivedList<Site> SelectedProjectSites { get; private set; }

        public IReactiveDerivedList<Site> ProjectFilteredSites { get; private set; }

        public override string Title => string.Empty;

        public override AbstractValidator<EstimateListProjectSiteFilter> Validator => null;

        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> DoneCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Project> ProjectSelectedCommand { get; private set; }
        public ReactiveCommand<Site> SiteSelectedCommand { get; private set; }

        public ReactiveCommand<Unit> ResetCommand { get; private set; }

        public ReactiveCommand<Unit> InvalidInputCommand { get; private set; }

        /// <summary>
        /// Starts true, so the first selection of a project whose ProjectId is not above zero keeps
        /// SiteFilters and every later one clears them. For example, selecting the blank project
        /// twice keeps the sites the first time and clears them the second.
        /// </summary>
        bool _preserveParentSites = true;
        bool _includeBlankProject = true;
        /// <summary>
        /// Serializes the worker-thread refill of AvailableProjectSites with the code that reads
        /// that list or sets IsSelected on its sites.
        /// </summary>
        object _locker = new object();

        public EstimateListProjectSiteFilter(bool includeBlankProject = true)
        {
            _includeBlankProject = includeBlankProject;
        }

        protected override void Initialize()
        {
            ProjectFilter = new Project();
            SiteFilters = new ReactiveList<Site>();

            AvailableProjects = new ReactiveList<Project>();
            AvailableProjectSites = new ReactiveList<Site>();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await LoadAsync();
            });

            // Navigation happens only when validation passes; otherwise ValidateInput has already
            // executed InvalidInputCommand.
            DoneCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                if (ValidateInput())
                    NavigateBackCommand.Execute(null);
               
                return await Task.FromResult(Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // Only completes with Unit; the reaction to invalid input is left to subscribers.
            InvalidInputCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            ProjectSelectedCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                // A null or non-Project parameter makes SelectProject throw when it reads
                // ProjectId.
                var project = obj as Project;

                await SelectProject(project, new CancellationTokenSource().Token);

                return project;
            });

            // Returns the site after toggling it, so subscribers receive its new IsSelected state.
            SiteSelectedCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                var site = obj as Site;

                ToggleSite(site);

                return await Task.FromResult(site);
            });

            ResetCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                await Reset();
            });
        }

        /// <summary>
        /// A real project (ProjectId above zero) needs at least one chosen site, while a null
        /// filter or the blank project always passes. For example, project 5 with no sites executes
        /// InvalidInputCommand and returns false.
        /// </summary>
        public bool ValidateInput()
        {
            if (ProjectFilter != null)
            {
                if (ProjectFilter.ProjectId > 0)
                {
                    if (SiteFilters == null || SiteFilters.IsEmpty)
                    {
                        InvalidInputCommand.Execute(null);
                        return false;
                    }
                }
            }

            return true;
        }

        protected async Task<bool> LoadProjectSitesAsync(int projectId, CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;
                SitesLoading = true;
                var sites = await ValroNixRepository.Current.LoadAllSitesAsync(projectId, cancellationToken);

                // A null result returns false and leaves the previous site list in place.
                if (sites == null)
                    return false;

                using (AvailableProjectSites.SuppressChangeNotifications())
                {
                    // The list is filled on the thread pool under _locker. Each site's ViewCommand
                    // is subscribed, so tapping that site runs SiteSelectedCommand with it.
                    await Task.Run(() =>
                    {
                        lock (_locker)
                        {
                            AvailableProjectSites.Clear();

                            AvailableProjectSites.AddRange(sites);

                            foreach (var site in AvailableProjectSites)
                                site.ViewCommand.Subscribe(_ => SiteSelectedCommand.Execute(site));
                        }
                    });
                }

                return true;
            }
            finally
            {
                IsLoading = false;
                SitesLoading = false;
            }
        }

        protected async Task<bool> SelectProject(Project project, CancellationToken cancellationToken = default(CancellationToken))
        {
            // ProjectFilter is set before any loading, so it holds the new project even when
            // loading its sites fails.
            ProjectFilter = project;

            if (project.ProjectId > 0)
            {
                var success = await LoadProjectSitesAsync(project.ProjectId, cancellationToken);

                if (success)
                {
                    lock (_locker)
                    {
                        //Remove parent sites that don't belong in the current project
                        var nonProjectsSites = SiteFilters
                            .Where(x => !AvailableProjectSites.Any(a => a.SiteId == x.SiteId))
                            .ToList();
                        SiteFilters.RemoveAll(nonProjectsSites);

                        //Set contained parent sites to selected
                        foreach (var site in AvailableProjectSites)
                            site.IsSelected = SiteFilters.Any(x => site.SiteId == x.SiteId);
                    }

                    return success;
                }

                // On a failed load, SiteFilters and the selection flags stay as they were.
                return false;
            }

            //If no project set, remove sites
            if (_preserveParentSites)
                _preserveParentSites = false;
            else
                SiteFilters.Clear();

            // A project without a positive id offers no sites.
            AvailableProjectSites.Clear();

            return true;
        }

        /// <summary>
        /// Flips the flag on the given site, but matches SiteFilters by SiteId rather than by
        /// reference. An entry with the same id from an earlier load is therefore removed, even if
        /// it is a different object.
        /// </summary>
        protected void ToggleSite(Site site)
        {
            site.IsSelected = !site.IsSelected;

            if (SiteFilters.Any(x => site.SiteId == x.SiteId))
            {
                var i = SiteFilters.IndexOf(SiteFilters.First(x => site.SiteId == x.SiteId));
                SiteFilters.RemoveAt(i);
            }
            else
            {
                SiteFilters.Add(site);
            }
        }

        /// <summary>
        /// Lists the projects, after the blank one when it is allowed, and selects the project of
        /// the current filter again (the blank or first one when it is not listed), keeping its
        /// chosen sites.
        /// </summary>
        async Task<bool> LoadAsync()
        {
            try
            {
                IsLoading = true;

                // Uses the view model's CancellationToken, unlike the selection commands, which
                // use fresh tokens.
                var projects = (await ValroNixRepository.Current.LoadAllProjects(CancellationToken)).ToList();

                using (AvailableProjects.SuppressChangeNotifications())
                {
                    AvailableProjects.Clear();
                    if (_includeBlankProject)
                        AvailableProjects.Add(DefaultProject);
                    AvailableProjects.AddRange(projects);
                }
            }
            finally
            {
                IsLoading = false;
            }

            // Matches by id because the list holds newly loaded objects. For example, if
            // ProjectFilter has id 12 and no project 12 is listed, the first entry is used, which
            // is the blank project when it is included. A null ProjectFilter matches nothing and
            // also falls back to the first entry.
            var project = AvailableProjects.FirstOrDefault(x => x.ProjectId == ProjectFilter?.ProjectId) ?? AvailableProjects.FirstOrDefault();

            // An empty list, possible only without the blank project, returns true without
            // selecting anything.
            return project == null || await SelectProject(project, CancellationToken);
        }

        /// <summary>
        /// Selecting the project first may reload its sites and mark matches as selected, so the
        /// clearing and deselecting after it must come last to undo that.
        /// </summary>
        async Task Reset()
        {
            //If Resetting... Clear filters and Select default project
            if (_includeBlankProject)
            {
                await SelectProject(DefaultProject);
            }
            else
            {
                // With no blank project and no projects loaded, no project is selected, but the
                // filters are still cleared below.
                if (AvailableProjects.Any())
                    await SelectProject(AvailableProjects.ElementAt(0));
            }

            SiteFilters.Clear();

            lock (_locker)
            {
                foreach (var site in AvailableProjectSites)
                    site.IsSelected = false;
            }
        }
    }
}
