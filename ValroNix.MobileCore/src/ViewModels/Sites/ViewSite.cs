/*
 * View model for a single site screen: it holds the site, its project and the user's role on that
 * site, loads them through the repository, and works out whether the user may edit.
 * RegisterObservables wires the title, the commands and the edit-permission rule. LoadAsync fills
 * the state in a fixed order, with Site and Project kept as the same instances throughout. The
 * Edit, Users and Estimates commands only trigger matching navigation commands, whose own bodies
 * do nothing, so any reaction is left to whatever observes them.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.Models;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Sites
{
    public class ViewSite : ViewModelBase<ViewSite>
    {
        Site _site;
        Project _project;
        /// <summary>
        /// Null until loaded, or when the repository returns no role for this project and site.
        /// </summary>
        ProjectSiteRoleType? _currentProjectSiteRole;
        bool _canEdit;
        bool _isSiteManager;

        public Site Site
        {
            get { return _site; }
            set { this.RaiseAndSetIfChanged(ref _site, value); }
        }

        public Project Project
        {
            get { return _project; }
            set { this.RaiseAndSetIfChanged(ref _project, value); }
        }

        public ProjectSiteRoleType? CurrentProjectSiteRole
        {
            get { return _currentProjectSiteRole; }
            set { this.RaiseAndSetIfChanged(ref _currentProjectSiteRole, value); }
        }

        public bool CanEdit
        {
            get { return _canEdit; }
            set { this.RaiseAndSetIfChanged(ref _canEdit, value); }
        }

        public bool IsSiteManager
        {
            get { return _isSiteManager; }
            set { this.RaiseAndSetIfChanged(ref _isSiteManager, value); }
        }

        ObservableAsPropertyHelper<string> _title;
        /// <summary>
        /// Follows Site.Name and falls back to Strings.Site_Title as the initial value.
        /// </summary>
        public override string Title => _title.Value;

        /// <summary>
        /// Returns null: this screen has no validation rules.
        /// </summary>
        public override AbstractValidator<ViewSite> Validator => null;

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> EditCommand { get; private set; }
        public ReactiveCommand<Unit> UsersCommand { get; private set; }
        public ReactiveCommand<Unit> EstimatesCommand { get; private set; }

        #region NavigateCommands
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToAddEditSiteCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToUsersListCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToEstimateListCommand { get; private set; }

        public ReactiveCommand<Unit> ZoomToLocationCommand { get; private set; }
        #endregion

        /// <summary>
        /// The body writes into the existing Project and Site objects, so both must already be
        /// created (Initialize does this) before these assignments run.
        /// </summary>
        public ViewSite(int projectId, int siteId)
        {
            Project.ProjectId = projectId;
            Site.SiteId = siteId;
        }

        protected override void Initialize()
        {
            _site = new Site();
            _project = new Project();
        }

        protected override void RegisterObservables()
        {
            //Observers
            _title = this.WhenAnyValue(x => x.Site.Name).ToProperty(
                this, vm => vm.Title,
                Strings.Site_Title);

            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());
            EditCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Only triggers the navigation command; this command's own result is always
                // Unit.Default.
                NavigateToAddEditSiteCommand.Execute(null);
                return await Task.FromResult(Unit.Default);
            });
            UsersCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                NavigateToUsersListCommand.Execute(null);
                return await Task.FromResult(Unit.Default);
            });
            EstimatesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                NavigateToEstimateListCommand.Execute(null);
                return await Task.FromResult(Unit.Default);
            });

            #region Navigation Commands
            // Each navigation command completes at once with Unit.Default and does nothing else,
            // so executing it only signals observers of the command.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
            NavigateToAddEditSiteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
            NavigateToUsersListCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
            NavigateToEstimateListCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            ZoomToLocationCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
            #endregion

            // WhenAnyValue also emits the current role once on subscription, so CanEdit starts
            // false when the role is null and IsSiteManager is false. Example: role null with
            // IsSiteManager true gives CanEdit true; role EstimatorManager gives true either way.
            // IsSiteManager changes alone do not re-run this rule.
            this.WhenAnyValue(vm => vm.CurrentProjectSiteRole)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(role =>
                {
                    CanEdit = role ==
                        ProjectSiteRoleType.EstimatorManager ||
                        IsSiteManager;
                });
        }

        /// <summary>
        /// Loads in order: manager flag, role, site, then project. It returns false at the first
        /// missing role, site or project and skips the remaining steps, so earlier values stay set.
        /// </summary>
        protected async Task<bool> LoadAsync()
        {
            try
            {
                IsLoading = true;

                var isSiteManager = await
                    ValroNixRepository.Current.LoadIsSiteManagerAsync(
                    Project.ProjectId,
                    Site.SiteId,
                    CancellationToken);
                // Set before the role on purpose: assigning the role re-runs the CanEdit rule,
                // which reads IsSiteManager.
                IsSiteManager = isSiteManager;

                var role = await ValroNixRepository.Current.LoadProjectSiteRoleAsync(
                    Project.ProjectId,
                    Site.SiteId,
                    CancellationToken);
                if (!role.HasValue) return false;
                CurrentProjectSiteRole = role;

                var site = await ValroNixRepository.Current.LoadSiteAsync(Site.SiteId, CancellationToken);
                if (site == null) return false;
                // Remap runs on the existing Site instance rather than replacing it, so bindings
                // held on Site keep the same object.
                Site.Remap(site);

                // Uses the ProjectId from the freshly loaded site, not the id given to the
                // constructor.
                var project = await ValroNixRepository.Current.LoadProject(Site.ProjectId, CancellationToken);
                if (project == null) return false;
                Project.Remap(project);

                // Runs only after the site has loaded, so observers of this command can read the
                // site's data.
                ZoomToLocationCommand.Execute(null);

                return true;
            }
            finally
            {
                // Runs on every exit path, including early false returns and exceptions from the
                // repository.
                IsLoading = false;
            }
        }
    }
}
