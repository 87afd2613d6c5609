/*
 * Loads and presents the sites of one project for the current user, and turns the user's role into
 * flags that enable or hide actions. LoadCommand asks ValroNixRepository in turn for the
 * site-manager flag, the project role, the sites and the project, then refills AllSites on the
 * main thread. While refilling, it wires each site's view and delete commands back to
 * ViewSiteCommand and DeleteSiteCommand. Reactive pipelines derive CanAdd, IsSiteManagerOrOwner,
 * IsEnabledUsers, SiteCount, Title and IsHighlightedUsers from the loaded state.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Newtonsoft.Json;
using ValroNix.MobileCore.Validators;
using ValroNix.MobileCore.ViewModels.Projects;
using ReactiveUI;
using Splat;
using ValroNix.API.Client;
using EightBot.BigBang.Extensions;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using System.Reactive;
using ValroNix.Models;
using EightBot.BigBang.ViewModel;
using Akavache;

namespace ValroNix.MobileCore.ViewModels.Sites
{
    public class SiteList : ViewModelBase<SiteList>
    {
        int _projectId;
        string _projectName;
        Project _currentProject;
        ProjectSiteRoleType _currentProjectSiteRole;

        /// <summary>
        /// Backs CanAdd, which the role pipeline sets to true only while CurrentProjectRole is
        /// Owner.
        /// </summary>
        bool _canEdit;
        bool _isSiteManager;
        bool _isSiteManagerOrOwner;
        /// <summary>
        /// Kept false while loading and otherwise true only for an owner or site manager; it also
        /// gates NavigateToProjectSiteUserListCommand.
        /// </summary>
        bool _isEnabledUsers;


        /// <summary>
        /// Each helper is bound in RegisterObservables: the site count follows
        /// AllSites.CountChanged from 0, Title follows ProjectName, and the highlight flag follows
        /// CurrentProject.HasUsers from false.
        /// </summary>
        ObservableAsPropertyHelper<int> _siteCount;
        ObservableAsPropertyHelper<bool> _isHighlightedUsers;
        ObservableAsPropertyHelper<bool> _isHiddenUsers;
        ObservableAsPropertyHelper<string> _title;


        //Properties
        public int ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged (ref _projectId, value); }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set { this.RaiseAndSetIfChanged (ref _projectName, value); }
        }

        public Project CurrentProject
        {
            get { return _currentProject; }
            set { this.RaiseAndSetIfChanged(ref _currentProject, value); }
        }

        public ReactiveList<Site> AllSites { get; private set; }

        public ProjectSiteRoleType CurrentProjectRole
        {
            get { return _currentProjectSiteRole; }
            set { this.RaiseAndSetIfChanged (ref _currentProjectSiteRole, value); }
        }

        public bool CanAdd
        {
            get { return _canEdit; }
            set { this.RaiseAndSetIfChanged (ref _canEdit, value); }
        }

        public bool IsSiteManager
        {
            get { return _isSiteManager; }
            set { this.RaiseAndSetIfChanged (ref _isSiteManager, value); }
        }

        public bool IsSiteManagerOrOwner
        {
            get { return _isSiteManagerOrOwner; }
            set { this.RaiseAndSetIfChanged(ref _isSiteManagerOrOwner, value); }
        }

        public bool IsEnabledUsers
        {
            get { return _isEnabledUsers; }
            set { this.RaiseAndSetIfChanged(ref _isEnabledUsers, value); }
        }


        public int SiteCount => _siteCount.Value;
        public bool IsHighlightedUsers => _isHighlightedUsers.Value;
        /// <summary>
        /// No pipeline assigns _isHiddenUsers, so the null-conditional keeps this getter from
        /// throwing and makes it return false.
        /// </summary>
        public bool IsHiddenUsers => _isHiddenUsers?.Value ?? false;
        public override string Title => _title.Value;
        public override AbstractValidator<SiteList> Validator => null;


        //Commands
        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> AddSiteCommand { get; private set; }
        public ReactiveCommand<Site> ViewSiteCommand { get; private set; }
        public ReactiveCommand<bool> DeleteSiteCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToProjectSiteUserListCommand { get; private set; }
        public ReactiveCommand<Unit> DisplayProjectSiteRequirementCommand { get; private set; }


        /// <summary>
        /// Only stores the identifiers; nothing is fetched until LoadCommand runs.
        /// </summary>
        public SiteList(int projectId, string projectName)
        {
            this.ProjectId = projectId;
            this.ProjectName = projectName;
        }

        protected override void Initialize()
        {
            AllSites = new ReactiveList<Site>();

            IsEnabledUsers = false;
        }

        protected override void RegisterObservables()
        {
            // The command can run only while IsEnabledUsers is true. With no sites loaded, it also
            // fires DisplayProjectSiteRequirementCommand before completing with Unit.
            NavigateToProjectSiteUserListCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(x => x.IsEnabledUsers), async _ =>
            {
                if (AllSites.Count == 0)
                    DisplayProjectSiteRequirementCommand.Execute(null);

                await Task.FromResult(Unit.Default);
            });

            // Returns true only after sites are loaded and wired. Returns false if the role lookup
            // gives no value or the site list is null. The awaits run one after another with a
            // token from a local source.
            LoadCommand = ReactiveCommand.CreateAsyncTask<bool> (async a =>
            {
                try
                {
                    IsLoading = true;

                    var cancellationTokenSource = new CancellationTokenSource();

                    //Check is user is site manager
                    var siteManager = await ValroNixRepository.Current.LoadIsSiteManagerAsync (ProjectId, cancellationTokenSource.Token);
                    IsSiteManager = siteManager;

                    //Check user's current project role
                    ProjectSiteRoleType? role = await ValroNixRepository.Current.LoadProjectSiteRoleAsync (ProjectId, null, cancellationTokenSource.Token);
                    // Without a role the sites and project are not loaded at all, so AllSites
                    // keeps whatever it held before.
                    if (!role.HasValue)
                    {
                        return false;
                    }
                    CurrentProjectRole = role.Value;

                    //Load Sites
                    var sites = await ValroNixRepository.Current.LoadAllSitesAsync (ProjectId, cancellationTokenSource.Token);

                    //Load Project
                    var project = await ValroNixRepository.Current.LoadProject(ProjectId, cancellationTokenSource.Token);
                    CurrentProject = project;

                    // CurrentProject has already been set at this point, so a null site list still
                    // updates the project-based flags.
                    if (sites == null)
                    {
                        return false;
                    }

                    // Suppresses change notifications while the list is cleared and refilled, so
                    // observers do not see each single removal and insertion.
                    using (AllSites.SuppressChangeNotifications())
                    {
                        // The clearing, refilling and subscribing run on
                        // RxApp.MainThreadScheduler, and awaiting the Start waits until that work
                        // is done.
                        await Observable.Start(() => 
                        {
                            AllSites.Clear();
                            AllSites.AddRange(sites);


                            foreach(var site in AllSites)
                            {
                                // Forwards a site's view request to ViewSiteCommand, so one
                                // command emits whichever site was chosen.
                                site.ViewCommand.Subscribe(e => 
                                {
                                    ViewSiteCommand.Execute(e);
                                });

                                // Listen to site delete button click
                                site.DeleteCommand
                                    .Subscribe(s =>
                                    {
                                        // Checks the role stored on the site itself, not
                                        // CurrentProjectRole. Any role other than Owner raises a
                                        // UserError with "Access denied." and the delete is not
                                        // run.
                                        if (s.CurrentUserRole != ProjectSiteRoleType.Owner)
                                        {
                                            UserError.Throw("Access denied.");
                                            return;
                                        }

                                        DeleteSiteCommand.Execute(s);
                                    })
                                    .DisposeWith(ViewModelBindings.Value);

                            }
                        }, RxApp.MainThreadScheduler);
                    }

                    return true;
                }
                finally
                {
                    // Runs on every exit, including the early false returns and exceptions, so
                    // IsLoading never stays true after a load.
                    IsLoading = false;
                }
            });

            // Casts the untyped parameter to Site and emits it unchanged as the command result.
            ViewSiteCommand = ReactiveCommand.CreateAsyncTask<Site> (async site =>
            {
                return await Task.FromResult((Site)site);
            });

            // Deletes through the repository with the view model's CancellationToken and returns
            // the repository's success flag.
            DeleteSiteCommand = ReactiveCommand.CreateAsyncTask<bool>(async s =>
            {
                try
                {
                    IsLoading = true;

                    Site site = (Site)s;
                    bool isSuccess = await ValroNixRepository.Current.DeleteSiteAsync(site.SiteId, CancellationToken); 

                    //Also delete from list observable
                    if (isSuccess)
                    {
                        // Removes the site from the local list only after the server reports
                        // success, so a failed delete leaves the list unchanged.
                        AllSites.Remove(site);
                    }

                    return isSuccess;
                }
                finally
                {
                    IsLoading = false;
                }
            });

            // AddSiteCommand, NavigateBackCommand and DisplayProjectSiteRequirementCommand do no
            // work of their own and complete right away with Unit.
            AddSiteCommand = ReactiveCommand.CreateAsyncTask<Unit>(async (a) =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask<Unit>(async(a) => 
            {
                return await Task.FromResult(Unit.Default);
            });

            DisplayProjectSiteRequirementCommand = ReactiveCommand.CreateAsyncTask<Unit>(async(e) =>
            {
                return await Task.FromResult(Unit.Default);
            });

            //
            // Site Count
            //
            this.WhenAnyObservable (x => x.AllSites.CountChanged)
                .ToProperty (this, vm => vm.SiteCount, out _siteCount, 0);

            //
            // CanAdd
            //
            this.WhenAnyValue(vm => vm.CurrentProjectRole)
                .ObserveOn (RxApp.MainThreadScheduler)
                .Subscribe (role => 
                CanAdd = role == ProjectSiteRoleType.Owner
                );

            //
            // IsSiteManagerOrOwner
            //
            this.WhenAnyValue(vm => vm.CurrentProjectRole, vm => vm.IsSiteManager, vm => vm.IsLoading)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(values => 
            {
                // True when the role is Owner or the user is a site manager. The non-short-circuit
                // | gives the same result as || for these bools.
                IsSiteManagerOrOwner = values.Item1 == ProjectSiteRoleType.Owner
                                       | values.Item2;

                // Loading overrides the role. For example, role Owner with IsLoading true gives
                // false; when the load's finally block sets IsLoading back to false, the pipeline
                // fires again and gives true.
                IsEnabledUsers = (!values.Item3 && (values.Item1 == ProjectSiteRoleType.Owner
                                   | values.Item2));
            });

            //
            // Title
            //
            this.WhenAnyValue (x => x.ProjectName)
                .ToProperty (this, vm => vm.Title, out _title);

            //
            // IsHighlightedUsers
            //
            this.WhenAnyValue(x => x.CurrentProject)
                .Where(p => p != null)
                .Select(p => p.HasUsers)
                .ToProperty(this, vm => vm.IsHighlightedUsers, out _isHighlightedUsers, false);
        }
    }
}
