/*
 * A view model for a list of projects. LoadAsync reads the current account and all projects from
 * the repository, fills ActiveProjects newest-first and merges every project's Accept, Delete and
 * Edit commands into this view model's navigation, delete-check and add/edit commands. SaveAsync
 * validates and saves CurrentProject, then puts the returned project at the top of the list and
 * wires it the same way through AddSubscriptions. CurrentProject is the shared state: the
 * per-project handlers and AddCommand set it, and DeleteCommand and SaveAsync read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    public class ProjectList : ViewModelBase<ProjectList>
    {   
        /// <summary>
        /// Follows ActiveProjects.CountChanged through ToProperty in RegisterObservables and starts
        /// at 0.
        /// </summary>
        ObservableAsPropertyHelper<int> _activeProjectCount;
        Project _currentProject;
        bool _canAddProjects;

        public ReactiveList<Project> ActiveProjects { get; private set; } 

        public int ActiveProjectCount => _activeProjectCount.Value;

        public override string Title => Strings.ProjectList_Title;
        
        /// <summary>
        /// Returns null, so the list itself has no rules; SaveAsync checks CurrentProject with the
        /// project's own validator instead.
        /// </summary>
        public override AbstractValidator<ProjectList> Validator => null;

        public Project CurrentProject
        {
            get { return _currentProject; }
            set { this.RaiseAndSetIfChanged(ref _currentProject, value); }
        }

        public bool CanAddProjects
        {
            get { return _canAddProjects; }
            set { this.RaiseAndSetIfChanged(ref _canAddProjects, value); }
        }

        public ReactiveCommand<Unit> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> AddCommand { get; private set; }
        public ReactiveCommand<Unit> SaveCommand { get; private set; }
        public ReactiveCommand<Unit> AddEditCommand { get; private set; }
        public ReactiveCommand<Unit> CheckDeleteCommand { get; private set; }
        public ReactiveCommand<Unit> DeleteCommand { get; private set; }
        public ReactiveCommand<Project> NavigateToDetailCommand { get; private set; }

        public ProjectList()
        {

        }

        protected override void Initialize()
        {
            // The list is created once; later loads refill it in place with Clear and AddRange, so
            // bindings to it stay attached.
            ActiveProjects = new ReactiveList<Project>();
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());

            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await SaveAsync());
            
            // This command and CheckDeleteCommand do no work themselves; executing them is the
            // signal, and the handlers set CurrentProject before they run.
            AddEditCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(Unit.Default));

            AddCommand = ReactiveCommand.CreateAsyncTask(_ =>
            {
                // Starts a new project; SaveAsync later saves this blank instance.
                CurrentProject = new Project();

                return Task.FromResult(Unit.Default);
            });

            DeleteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // The token comes from a new source that nothing here cancels, so the delete does
                // not follow the view model's CancellationToken.
                var token = new System.Threading.CancellationTokenSource().Token;
                var deleted = await ValroNixRepository.Current.DeleteProject(CurrentProject.ProjectId, token);

                if (deleted)
                {
                    // Matches by ProjectId, not by reference; with no match, FirstOrDefault gives
                    // null to Remove.
                    ActiveProjects.Remove(ActiveProjects.FirstOrDefault(x => x.ProjectId == CurrentProject.ProjectId));
                }
            });

            CheckDeleteCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(Unit.Default));

            // Passes the chosen project through as the command's result, so its observers receive
            // that project.
            NavigateToDetailCommand = ReactiveCommand.CreateAsyncTask<Project>(project => Task.FromResult((Project)project));

            this.WhenAnyObservable(x => x.ActiveProjects.CountChanged).ToProperty(this, 
                vm => vm.ActiveProjectCount, out _activeProjectCount, 0);
        }

        protected async Task LoadAsync()
        {
            try
            {
                IsLoading = true;
                var account = await ValroNixRepository.Current.GetCurrentAccountAsync();

                // Only SuperAdmin and Admin accounts may add projects.
                CanAddProjects = account.AccountRole == AccountRoleType.SuperAdmin ||
                                 account.AccountRole == AccountRoleType.Admin;

                var projects = (await ValroNixRepository.Current.LoadAllProjects(CancellationToken)).ToList();

                // An empty result returns early and leaves the current contents of ActiveProjects
                // as they were.
                if (projects == null || !projects.Any())
                {
                    return;
                }

                // Suppressing notifications makes Clear plus AddRange raise one reset instead of a
                // change for every item.
                using (ActiveProjects.SuppressChangeNotifications())
                {
                    ActiveProjects.Clear();
                    // For example, ProjectIds 3, 7 and 5 are listed as 7, 5, 3.
                    ActiveProjects.AddRange(projects.OrderByDescending(x => x.ProjectId));

                    // Whichever project's AcceptCommand fires, its value goes to
                    // NavigateToDetailCommand; the subscription is disposed with
                    // ViewModelBindings.
                    ActiveProjects
                        .Select(e => e.AcceptCommand)
                        .Merge()
                        .Subscribe(x =>
                        {
                            NavigateToDetailCommand.Execute(x);
                        })
                        .DisposeWith(ViewModelBindings.Value);

                    ActiveProjects
                        .Select(e => e.DeleteCommand)
                        .Merge()
                        .Subscribe(async x =>
                        {
                            // CurrentProject is set before the role check, so it changes even when
                            // access is denied.
                            CurrentProject = x;

                            // Only a role of None gets through; any other role shows "Access
                            // denied." and stops.
                            if (x.CurrentUserRole != ProjectSiteRoleType.None)
                            {
                                await UserError.Throw("Access denied.");

                                return;
                            }

                            CheckDeleteCommand.Execute(null);
                        })
                        .DisposeWith(ViewModelBindings.Value);

                    // Same pattern as the delete stream, but a permitted edit runs AddEditCommand.
                    ActiveProjects
                        .Select(e => e.EditCommand)
                        .Merge()

                        .Subscribe(async x =>
                        {
                            CurrentProject = x;

                            if (x.CurrentUserRole != ProjectSiteRoleType.None)
                            {
                                await UserError.Throw("Access denied.");

                                return;
                            }

                            AddEditCommand.Execute(null);
                        })
                        .DisposeWith(ViewModelBindings.Value);
                }
            }
            finally
            {
                // Runs on the early returns and on exceptions too, so the loading flag is always
                // cleared.
                IsLoading = false;
            }
        }

        protected async Task SaveAsync()
        {
            try
            {
                IsLoading = true;

                if (!CurrentProject.Validator.Validate(CurrentProject).IsValid)
                {
                    await UserError.Throw("Project name cannot be empty");
                    return;
                }

                var project = await ValroNixRepository.Current.SaveProject(CurrentProject, CancellationToken);

                if (project == null)
                {
                    await UserError.Throw("Failed to add new project.");

                    return;
                }
                
                // Drops the unsaved instance (a no-op for a new project not yet listed) and puts
                // the repository's returned copy at the top, wired like the loaded items.
                ActiveProjects.Remove(CurrentProject); 
                CurrentProject = project;
                AddSubscriptions(CurrentProject);
                ActiveProjects.Insert(0, CurrentProject);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Wires one project the way LoadAsync wires the whole list, except that here the role
        /// check runs before CurrentProject is set.
        /// </summary>
        protected void AddSubscriptions(Project project)
        {
            project.AcceptCommand
                .Subscribe(x =>
                {
                    NavigateToDetailCommand.Execute(x);
                })
                .DisposeWith(ViewModelBindings.Value);
            

            // Only a role of None sets CurrentProject and runs CheckDeleteCommand; any other role
            // shows "Access denied."
            project.DeleteCommand
                .Subscribe(async x =>
                {
                    if (x.CurrentUserRole != ProjectSiteRoleType.None)
                    {
                        await UserError.Throw("Access denied.");
                        return;
                    }

                    CurrentProject = x;
                    
                    CheckDeleteCommand.Execute(null);
                })
                .DisposeWith(ViewModelBindings.Value);

            // A permitted edit sets CurrentProject, then runs AddEditCommand.
            project.EditCommand
                .Subscribe(async x =>
                {
                    if (x.CurrentUserRole != ProjectSiteRoleType.None)
                    {
                        await UserError.Throw("Access denied.");

                        return;
                    }

                    CurrentProject = x;

                    AddEditCommand.Execute(null);
                })
                .DisposeWith(ViewModelBindings.Value);
        }
    }
}
