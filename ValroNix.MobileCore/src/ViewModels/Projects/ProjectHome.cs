/*
 * View model for one project's home screen, loading the project, the user's role and the project's
 * sites by its ID. LoadCommand runs LoadAsync, which sets IsSiteManager and
 * CurrentProjectSiteRole, applies the loaded data to Project and refills Sites.
 * RegisterObservables links Title to Project.Name and copies IsSiteManager into CanEdit. LoadAsync
 * uses both ZoomToProjectLocationCommand and the Sites list, so it depends on RegisterObservables
 * and Initialize having already run.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Services;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    public class ProjectHome : ViewModelBase<ProjectHome>
    {
        Project _project;
        ProjectSiteRoleType _currentProjectSiteRole;
        bool _canEdit;
        bool _isSiteManager;
        /// <summary>
        /// Backs Title: it is set by ToProperty in RegisterObservables, so it is null until then.
        /// </summary>
        protected ObservableAsPropertyHelper<string> _title;

        public Project Project
        {
            get { return _project; }
            set { this.RaiseAndSetIfChanged(ref _project, value); }
        }

        public ReactiveList<Sites.Site> Sites { get; private set; }

        public ProjectSiteRoleType CurrentProjectSiteRole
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

        public override string Title
        {
            get
            {
                // Before RegisterObservables has run, or while the helper holds null, Title
                // returns an empty string rather than null.
                if (_title == null || _title.Value == null)
                    return String.Empty;

                return _title.Value;
            }
        }

        public override AbstractValidator<ProjectHome> Validator
        {
            get { return null; }
        }

        /// <summary>
        /// Emits true only when the role, the project and the sites all loaded; otherwise it emits
        /// false.
        /// </summary>
        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> EditCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToSiteListCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToProjectSiteUserListCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateToEstimateListCommand { get; private set; }

        public ReactiveCommand<Unit> ZoomToProjectLocationCommand { get; private set; }

        public ProjectHome(Int32 projectId)
        {
            Project.ProjectId = projectId;
        }

        /// <summary>
        /// Creates the Project and Sites instances that LoadAsync reads from and fills in place.
        /// </summary>
        protected override void Initialize()
        {
            Project = new Project();
            Sites = new ReactiveList<Sites.Site>();
        }

        protected override void RegisterObservables()
        {
            // Passes the view model's CancellationToken, so each repository call in LoadAsync can
            // be cancelled through it.
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync(CancellationToken));

            EditCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NavigateToSiteListCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NavigateToProjectSiteUserListCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NavigateToEstimateListCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            ZoomToProjectLocationCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // Title follows Project.Name on the Project instance held at that moment and starts as
            // an empty string.
            this.WhenAnyValue(vm => vm.Project.Name)
                .ToProperty(this, vm => vm.Title, out _title, String.Empty);

            // CanEdit is copied from IsSiteManager whenever the role or the site-manager status
            // changes, so the order in which LoadAsync sets them does not matter.
            this.WhenAnyValue(vm => vm.CurrentProjectSiteRole, vm => vm.IsSiteManager, (role, isSiteManager) => isSiteManager)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe((isSiteManager) => { CanEdit = isSiteManager; });
        }

        /// <summary>
        /// The repository calls run in this order: site-manager status, then role, then project,
        /// then sites. A missing role, project or site list makes the method return false, and each
        /// later step is skipped.
        /// </summary>
        protected async Task<bool> LoadAsync(CancellationToken cancellationToken)
        {
            try
            {
                // IsLoading stays true for the whole sequence and is cleared in the finally block.
                IsLoading = true;
                IsSiteManager = await ValroNixRepository.Current.LoadIsSiteManagerAsync(Project.ProjectId, cancellationToken);

                var role = await ValroNixRepository.Current.LoadProjectSiteRoleAsync(Project.ProjectId, null, cancellationToken);
                // A missing role ends the load with false and shows no error, unlike the project
                // and site failures below.
                if (!role.HasValue)
                    return false;

                CurrentProjectSiteRole = role.Value;

                var project = await ValroNixRepository.Current.LoadProject(Project.ProjectId, cancellationToken);
                // A null project shows a load-failed alert through UserError before the method
                // returns false.
                if (project == null)
                {
                    await UserError.Throw(
                        new UserError(
                            Strings.Alert_LoadFailed,
                            Strings.AlertMessage_NetworkErrorCheckConnection
                        )
                    );
                    return false;
                }

                // The result goes into the existing Project object and the Project property is not
                // replaced, so the Title subscription on Project.Name stays on the same instance.
                Project.Remap(project);

                var sites = await ValroNixRepository.Current.LoadAllSitesAsync(Project.ProjectId, cancellationToken);
                if (sites == null)
                {
                    await UserError.Throw(
                        new UserError(
                            Strings.Alert_LoadFailed,
                            Strings.AlertMessage_NetworkErrorCheckConnection
                        )
                    );
                    return false;
                }

                // With change notifications suppressed, observers get one reset notification for
                // the list and not one for each clear and add.
                using (Sites.SuppressChangeNotifications())
                {
                    Sites.Clear();
                    Sites.AddRange(sites);
                }

                // Runs only after both the project and its sites have loaded successfully.
                ZoomToProjectLocationCommand.Execute(null);

                return true;
            }
            finally
            {
                // Runs on every exit, including the early false returns and any exception from the
                // repository calls.
                IsLoading = false;
            }
        }
    }
}
