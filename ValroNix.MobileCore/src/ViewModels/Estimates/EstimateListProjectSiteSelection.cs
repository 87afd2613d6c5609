/*
 * Lets the user choose a project and one of its sites for an estimate, then saves that choice
 * through the repository. LoadCommand fills AvailableProjects and preselects the project and site
 * whose ids match Estimate. Choosing a project clears every selection flag, sets SelectedProject
 * and reloads AvailableProjectSites for it. Each loaded site's ViewCommand feeds
 * SiteSelectedCommand, which keeps one site flagged. DoneCommand assigns or unassigns the project
 * site on the estimate and then fires NavigateBackCommand, and IsLoading is set and reset in
 * finally blocks by the load and save paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Estimates
{
    public partial class EstimateListProjectSiteSelection : ViewModelBase<EstimateListProjectSiteSelection>
    {
        private EstimateListSummary _estimate;
        
        /// <summary>
        /// Supplies the ProjectId and SiteId that LoadAsync preselects, and the Id that DoneCommand
        /// writes the choice to.
        /// </summary>
        public EstimateListSummary Estimate
        {
            get { return _estimate; }
            set { this.RaiseAndSetIfChanged(ref _estimate, value); }
        }

        /// <summary>
        /// Refilled in full by each LoadAsync; DeselectProjects clears the IsSelected flag of every
        /// item.
        /// </summary>
        public ReactiveList<Project> AvailableProjects { get; private set; }

        #region local observables
        #region property sitesloading : bool
        protected bool _sitesLoading;
        /// <summary>
        /// True only while LoadProjectSitesAsync runs, so a view can tell a site reload apart from
        /// the general IsLoading.
        /// </summary>
        public bool SitesLoading
        {
            get { return _sitesLoading; }
            set { this.RaiseAndSetIfChanged(ref _sitesLoading, value); }
        }
        #endregion

        #region property selectedproject : Project
        protected Project _selectedProject;
        /// <summary>
        /// Null after a selection with a non-Project parameter; DoneCommand reads its ProjectId to
        /// choose between assign and unassign.
        /// </summary>
        public Project SelectedProject
        {
            get { return _selectedProject; }
            set { this.RaiseAndSetIfChanged(ref _selectedProject, value); }
        }
        #endregion

        #region property selectedsite : Site
        protected Site _selectedSite;
        /// <summary>
        /// Set only by SelectSite and reset to null by SelectProject.
        /// </summary>
        public Site SelectedSite
        {
            get { return _selectedSite; }
            set { this.RaiseAndSetIfChanged(ref _selectedSite, value); }
        }
        #endregion

        #region property availableprojectsites : ReactiveList<Site>
        /// <summary>
        /// Replaced only for a project with ProjectId above 0; after a null project or an id of 0
        /// or less, it keeps the earlier project's sites with their flags cleared.
        /// </summary>
        public ReactiveList<Site> AvailableProjectSites { get; private set; }
        #endregion

        #region property selectedprojectsites : IReactiveDerivedList<Site>
        public IReactiveDerivedList<Site> SelectedProjectSites { get; private set; }
        #endregion
        #endregion

        #region ViewModelBase implementation

        public override string Title
        {
            get { return string.Empty; }
        }

        public override FluentValidation.AbstractValidator<EstimateListProjectSiteSelection> Validator
        {
            get { return null; }
        }
        #endregion

        #region Commands

        #region LoadCommand : ReactiveCommand<bool>
        public ReactiveCommand<bool> LoadCommand { get; private set; }
        #endregion

        #region DoneCommand : ReactiveCommand<Unit>
        public ReactiveCommand<Unit> DoneCommand { get; private set; }
        #endregion

        #region NavigateBackCommand : ReactiveCommand<Unit>
        /// <summary>
        /// Completes at once with Unit and does nothing itself, so its effect comes only from what
        /// subscribes to it.
        /// </summary>
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        #endregion

        #region ProjectSelectedCommand : ReactiveCommand<Project>
        /// <summary>
        /// Its result is the selected project, or null when the parameter is not a Project.
        /// </summary>
        public ReactiveCommand<Project> ProjectSelectedCommand { get; private set; }
        #endregion

        #region SiteSelectedCommand : ReactiveCommand<Site>
        public ReactiveCommand<Site> SiteSelectedCommand { get; private set; }
        #endregion
        #endregion

        public EstimateListProjectSiteSelection(EstimateListSummary estimate)
        {
            Estimate = estimate;
        }

        #region ViewModelBase implementation

        /// <summary>
        /// Both lists are created here so the Deselect loops and AddRange calls never meet a null
        /// list.
        /// </summary>
        protected override void Initialize()
        {
            Estimate = new EstimateListSummary();

            // create lists
            AvailableProjects = new ReactiveList<Project>();
            AvailableProjectSites = new ReactiveList<Site>();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(
                async _ => await LoadAsync()
                );

            DoneCommand = ReactiveCommand.CreateAsyncTask(
                async _ => {
                    try
                    {
                        IsLoading = true;

                        // An estimate without a positive Id skips both repository calls but still
                        // navigates back.
                        if (Estimate != null && Estimate.Id > 0)
                        {
                            // Assigning needs both selections with positive ids; for example,
                            // project 7 and site 3 send
                            // AssignProjectSiteToEstimateAsync(Estimate.Id, 7, 3).
                            if (SelectedProject != null && SelectedSite != null && SelectedProject.ProjectId > 0 && SelectedSite.SiteId > 0)
                            {
                                // assign project site to estimate
                                await ValroNixRepository.Current.AssignProjectSiteToEstimateAsync(Estimate.Id, SelectedProject.ProjectId, SelectedSite.SiteId, CancellationToken);
                            }
                            else
                            {
                                // make sure no project site is assigned
                                if (SelectedProject == null || SelectedProject.ProjectId < 0)
                                {
                                    // Reached only when no project is selected or its ProjectId is
                                    // negative; a project with a positive id but no site makes
                                    // neither call.
                                    await ValroNixRepository.Current.UnassignProjectSiteToEstimateAsync(Estimate.Id, CancellationToken);
                                }
                            }
                        }

                        // Runs only after the repository call succeeds; an exception skips it,
                        // while finally still clears IsLoading.
                        NavigateBackCommand.Execute(null);

                        return await Task.FromResult(Unit.Default);
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
                );
            // Turns an AuthenticationException from DoneCommand into a user error with the
            // authentication failure title and message.
            DoneCommand.CatchAndThrowUserError<Unit, API.Client.Exceptions.AuthenticationException>(Strings.Exception_AuthenticationFailureTitle, Strings.Exception_AuthenticationFailure);


            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(
                async _ => await Task.FromResult(Unit.Default)
                );


            ProjectSelectedCommand = ReactiveCommand.CreateAsyncTask(
                async obj =>
                {
                    // The cast uses as, so a parameter that is not a Project becomes null and
                    // SelectProject then clears the selection.
                    var project = obj as Project;

                    await SelectProject(project);
                    return project;
                }
            );

            SiteSelectedCommand = ReactiveCommand.CreateAsyncTask(
                async obj =>
                {
                    var site = obj as Site;

                    SelectSite(site);
                    return await Task.FromResult(site);
                }
            );
        }

        #endregion

        #region commands implementations

        /// <summary>
        /// Lists the projects and selects the estimate's project and site, so Done without a
        /// change keeps them.
        /// </summary>
        protected async Task<bool> LoadAsync()
        {
            try
            {
                IsLoading = true;

                // The projects are fully fetched before the list is touched, so a failed load
                // leaves the old list as it was.
                var projects = (await ValroNixRepository.Current.LoadAllProjects(CancellationToken)).ToList();

                // While notifications are suppressed, Clear and AddRange raise no per-item
                // changes; disposing the scope sends a single reset.
                using (AvailableProjects.SuppressChangeNotifications())
                {
                    AvailableProjects.Clear();
                    AvailableProjects.AddRange(projects);
                }
            }
            finally
            {
                // IsLoading is cleared before selecting, because SelectProject goes on to
                // LoadProjectSitesAsync, which sets and clears it again.
                IsLoading = false;
            }

            // For example, Estimate.ProjectId 7 selects the project with ProjectId 7; with no
            // match nothing is selected and the result is still true.
            var project = AvailableProjects.FirstOrDefault(x => x.ProjectId == Estimate.ProjectId);
            if (project == null)
                return true;

            await SelectProject(project);

            // This lookup works because SelectProject was awaited, so AvailableProjectSites
            // already holds that project's sites.
            var site = AvailableProjectSites.FirstOrDefault(x => x.SiteId == Estimate.SiteId);
            if (site != null)
                SelectSite(site);

            return true;
        }

        /// <summary>
        /// Returns false and leaves the list unchanged when the repository gives null, and true
        /// after a refill; both flags are cleared in finally either way.
        /// </summary>
        protected async Task<bool> LoadProjectSitesAsync(int projectId, CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;
                SitesLoading = true;

                var sites = await ValroNixRepository.Current.LoadAllSitesAsync(projectId: projectId, cancellationToken: cancellationToken);
                 
                if (sites == null)
                {
                    return false;
                }

                using (AvailableProjectSites.SuppressChangeNotifications())
                {
                    // The clear, the refill and the command wiring are awaited inside the
                    // suppression scope, so the single reset fires only when all are done.
                    await Task.Run(() =>
                    {
                        AvailableProjectSites.Clear();
                        AvailableProjectSites.AddRange(sites);

                        // subscribe to observable for each entry to act as commands
                        foreach (var site in AvailableProjectSites)
                        {
                            // foreach gives each pass a fresh site variable, so every subscription
                            // selects its own site.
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

        /// <summary>
        /// Clears all project and site flags and SelectedSite first, then flags the new project, so
        /// at most one project is flagged; it always returns true.
        /// </summary>
        protected async Task<bool> SelectProject(Project project)
        {
            DeselectProjects();
            DeselectSites();
            SelectedSite = null;

            if (project != null)
            {
                project.IsSelected = true;
            }
            SelectedProject = project;

            // reset if not null only
            if (project != null && project.ProjectId > 0)
            {
                // Awaited, so callers see the new sites as soon as this method returns.
                await LoadProjectSitesAsync(project.ProjectId, CancellationToken);
            }
            
            return true;
        }

        /// <summary>
        /// Marks exactly one site as selected. SelectedSite is cleared when the project
        /// changes, so it does not point at a site from the previous project.
        /// </summary>
        protected void SelectSite(Site site)
        {
            // Clearing every flag first keeps at most one site flagged within the current list.
            DeselectSites();

            site.IsSelected = true;
            SelectedSite = site;
        }

        /// <summary>
        /// Only flags change here; SelectedProject is left for SelectProject to set.
        /// </summary>
        protected void DeselectProjects()
        {
            foreach (var project in AvailableProjects)
            {
                project.IsSelected = false;
            }
        }

        protected void DeselectSites()
        {
            foreach (var site in AvailableProjectSites)
            {
                site.IsSelected = false;
            }
        }

        #endregion
    }
}
