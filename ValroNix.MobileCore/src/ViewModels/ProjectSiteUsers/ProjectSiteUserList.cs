/*
 * Lists the members of one project, or of one of its sites, and filters them by a search string.
 * Load fetches the caller's site-manager flag and project role from ValroNixRepository, then the
 * member list. The list is sorted and swapped into ProjectSiteUsers, which feeds the filtered
 * FilteredUsers view. Role and flag changes recompute CanEdit and gate adding members. Delete
 * removes a member on the server and then locally. Navigation commands only emit values;
 * subscribers do the actual navigation.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using ValroNix.API.Client.Exceptions;
using ValroNix.MobileCore.Services;
using ValroNix.Models;
using ReactiveUI;
using Humanizer;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    /// <summary>
    /// The computed properties (HasSiteFilter, HasSearchBarFilter, Title) read helpers that
    /// RegisterObservables creates, so they are null until that method has run.
    /// </summary>
    public class ProjectSiteUserList : ViewModelBase<ProjectSiteUserList>
    {
        private int _projectId = default(int);
        private string _projectName = default(string);
        private int? _siteId = default(int?);
        private int _projectSiteUserCount = default(int);
        private ProjectSiteRoleType _currentProjectSiteRole = default(ProjectSiteRoleType);
        private bool _isSiteManager = default(bool);
        private bool _canEdit = default(bool);
        private string _searchBarFilter = default(string);
        private string _searchPlaceholder = default(string);
        private bool _displaySearchBar = default(bool);
        private ObservableAsPropertyHelper<bool> _hasSiteFilter = default(ObservableAsPropertyHelper<bool>);
        private ObservableAsPropertyHelper<bool> _hasSearchBarFilter = default(ObservableAsPropertyHelper<bool>);
        private ObservableAsPropertyHelper<string> _title = default(ObservableAsPropertyHelper<string>);

        public int ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set { this.RaiseAndSetIfChanged(ref _projectName, value); }
        }

        public int? SiteId
        {
            get { return _siteId; }
            set { this.RaiseAndSetIfChanged(ref _siteId, value); }
        }

        public int ProjectSiteUserCount
        {
            get { return _projectSiteUserCount; }
            set { this.RaiseAndSetIfChanged(ref _projectSiteUserCount, value); }
        }

        public ProjectSiteRoleType CurrentProjectRole
        {
            get { return _currentProjectSiteRole; }
            set { this.RaiseAndSetIfChanged(ref _currentProjectSiteRole, value); }
        }

        public bool IsSiteManager
        {
            get { return _isSiteManager; }
            set { this.RaiseAndSetIfChanged(ref _isSiteManager, value); }
        }

        public bool CanEdit
        {
            get { return _canEdit; }
            set { this.RaiseAndSetIfChanged(ref _canEdit, value); }
        }

        public string SearchBarFilter
        {
            get { return _searchBarFilter; }
            set { this.RaiseAndSetIfChanged(ref _searchBarFilter, value); }
        }

        public string SearchPlaceholder
        {
            get { return _searchPlaceholder; }
            set { this.RaiseAndSetIfChanged(ref _searchPlaceholder, value); }
        }

        public bool DisplaySearchBar
        {
            get { return _displaySearchBar; }
            set { this.RaiseAndSetIfChanged(ref _displaySearchBar, value); }
        }

        /// <summary>
        /// The full loaded member list, sorted by last name; FilteredUsers is derived from it and
        /// should not be edited directly.
        /// </summary>
        public ReactiveList<ProjectSiteUser> ProjectSiteUsers { get; private set; }

        /// <summary>
        /// The subset of ProjectSiteUsers that matches SearchBarFilter, rebuilt whenever the filter
        /// changes.
        /// </summary>
        public IReactiveDerivedList<ProjectSiteUser> FilteredUsers { get; private set; }

        public bool HasSiteFilter
        {
            get { return _hasSiteFilter.Value; }
        }

        public bool HasSearchBarFilter
        {
            get { return _hasSearchBarFilter.Value; }
        }

        public override string Title
        {
            get { return _title.Value; }
        }

        public override AbstractValidator<ProjectSiteUserList> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<bool> DeleteCommand { get; private set; }
        public ReactiveCommand<ProjectSiteUser> CheckDeleteCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> AddProjectSiteUserCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> FilterCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<ProjectSiteUser> NavigateToViewProjectSiteUserCommand { get; private set; }
        public ReactiveCommand<System.Reactive.Unit> NavigateToAddEditProjectSiteUserCommand { get; private set; }

        public ProjectSiteUserList(
            int projectId, int? siteId = null,
            string projectName = null)
        {
            ProjectId = projectId;
            ProjectName = projectName;
            SiteId = siteId;
        }

        protected override void Initialize()
        {
            SearchPlaceholder = "Search current project members...";

            ProjectSiteUsers = new ReactiveList<ProjectSiteUser>();

            // A user matches when the filter is null or empty, or when it occurs, ignoring case,
            // anywhere in a site name, the first name or the last name. For example, "smi" matches
            // last name "Smith" and site "Smithfield".
            FilteredUsers =
                ProjectSiteUsers
                    .CreateDerivedCollection(
                        selector: x => x,
                        filter: x =>
                        {
                            // The filter is read once per call so that all three comparisons use
                            // the same value.
                            var sbf = SearchBarFilter;

                            return
                            string.IsNullOrEmpty(sbf) ||

                            x.Sites.Any(y => y.IndexOf(sbf, StringComparison.OrdinalIgnoreCase) >= 0) ||
                                x.Account.FirstName.IndexOf(sbf, StringComparison.OrdinalIgnoreCase) >= 0 ||
                                x.Account.LastName.IndexOf(sbf, StringComparison.OrdinalIgnoreCase) >= 0;
                        },
                        signalReset: this.WhenAnyValue(x => x.SearchBarFilter)
                    );
        }

        protected override void RegisterObservables()
        {
            // The command's result is LoadAsync's success flag: false when no role or no user list
            // came back.
            LoadCommand = ReactiveUI.ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await LoadAsync(new CancellationTokenSource().Token);
            });

            // The command parameter must be a ProjectSiteUser; the cast throws for any other type.
            DeleteCommand = ReactiveCommand.CreateAsyncTask(async user =>
            {
                return await DeleteAsync((ProjectSiteUser)user, new CancellationTokenSource().Token);
            });

            // Passes the selected user through unchanged as the command's result, so subscribers
            // receive it; nothing is deleted here.
            CheckDeleteCommand = ReactiveCommand.CreateAsyncTask(async user =>
            {
                return await Task.FromResult((ProjectSiteUser)user);
            });

            // The command can run only while the current role is anything other than ViewerOnly.
            AddProjectSiteUserCommand = ReactiveCommand.CreateAsyncTask(
                this.WhenAnyValue(x => x.CurrentProjectRole)
                    .Select(role => role != ProjectSiteRoleType.ViewerOnly),
                async _ =>
                {
                    // NavigateToAddEditProjectSiteUserCommand is created further down in this
                    // method, but it is only looked up when this command runs, so it exists by
                    // then.
                    NavigateToAddEditProjectSiteUserCommand.Execute(null);

                    return await Task.FromResult(Unit.Default);
                }
            );

            FilterCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Each run flips the search bar between shown and hidden.
                DisplaySearchBar = !DisplaySearchBar;

                return await Task.FromResult(Unit.Default);
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            NavigateToViewProjectSiteUserCommand = ReactiveCommand.CreateAsyncTask(async user =>
            {
                return await Task.FromResult((ProjectSiteUser)user);
            });

            NavigateToAddEditProjectSiteUserCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // Keeps ProjectSiteUserCount in step with the full list, not with the filtered list.
            this.WhenAnyObservable(x => x.ProjectSiteUsers.CountChanged)
				.Subscribe(count => 
				{
					ProjectSiteUserCount = count;
				});

			// True whenever a SiteId was given, which makes load and delete use the site-level
			// repository calls.
			_hasSiteFilter =
                this.WhenAnyValue(vm => vm.SiteId, siteId => siteId.HasValue)
                    .ToProperty(this, vm => vm.HasSiteFilter);

            // Any non-empty filter forces the search bar open, so an active filter is never
            // hidden; clearing the filter does not close the bar.
            _ =
                this.WhenAnyValue(x => x.SearchBarFilter)
                    .Where(sbf => !string.IsNullOrEmpty(sbf))
                    .Subscribe(_ => DisplaySearchBar = true);

            _hasSearchBarFilter =
                this.WhenAnyValue(x => x.SearchBarFilter, x => !string.IsNullOrEmpty(x))
                    .ToProperty(this, x => x.HasSearchBarFilter);

            // WhenAnyValue emits the current name at once, so the initial title is soon replaced;
            // a null name gives " - Project Users".
            _title =
                this.WhenAnyValue(x => x.ProjectName)
                    .Select(name =>
                    {
                        return $"{name} - Project Users";
                    })
                    .ToProperty(this, vm => vm.Title,
                        initialValue: ValroNix.MobileCore.Values.Strings.ProjectSiteUserList_ProjectUsersTitle);

            // CanEdit is recomputed when the role or the site-manager flag changes (the owner's
            // role, Owner, is the default, so it does not change).
            _ =
                this.WhenAnyValue(vm => vm.CurrentProjectRole, vm => vm.IsSiteManager, (role, isSiteManager) => role)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(role =>
                    {
                        // Editing is allowed for project managers and for site managers of any
                        // role.
                        CanEdit =
                            (role == ProjectSiteRoleType.ProjectManager ||
                            IsSiteManager);
                    });
        }

        /// <summary>
        /// Steps run in order: site-manager flag, role, then users. If the role is missing, the
        /// method returns false before the user list is touched, so the shown list stays as it was.
        /// </summary>
        protected async Task<bool> LoadAsync(CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;

                IsSiteManager =
                    await ValroNixRepository
                        .Current.LoadIsSiteManagerAsync(ProjectId, cancellationToken);

                var role =
                    await ValroNixRepository.Current.LoadProjectSiteRoleAsync(
                        ProjectId, null, cancellationToken);

                if(!role.HasValue)
                {
                    return false;
                }

                CurrentProjectRole = role.Value;

                // With a site filter only that site's users are loaded; otherwise all project
                // users are loaded.
                var users =
                    HasSiteFilter
                        ? await ValroNixRepository.Current.LoadProjectSiteUsersAsync(ProjectId, SiteId.Value, cancellationToken)
                        : await ValroNixRepository.Current.LoadProjectUsersAsync(ProjectId, cancellationToken);

                if(users == null)
                {
                    return false;
                }

				// Clear and AddRange are wrapped in suppressed notifications so bound views and
				// the derived list see one reset instead of a change per item.
				// Members are shown ordered by last name.
				var orderedUsers = await Task.Run(() => users.OrderBy(x => x.Account.LastName).ToList());
				using (ProjectSiteUsers.SuppressChangeNotifications())
                {
					ProjectSiteUsers.Clear();
					ProjectSiteUsers.AddRange(orderedUsers);
                }

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Returns the server's success flag and removes the user locally only on success, so a
        /// failed delete leaves the list unchanged.
        /// </summary>
        protected async Task<bool> DeleteAsync(
            ProjectSiteUser user, CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;

                // With a site filter, a user without SiteId yields false and no server call is
                // made. Without a filter, the project-wide overload is used.
                var success =
                    HasSiteFilter
                        ? user.SiteId.HasValue
                            ? await ValroNixRepository.Current.DeleteProjectSiteUserAsync(
                                user.ProjectId, user.SiteId.Value, user.AccountId, cancellationToken)
                            : false
                        : await ValroNixRepository.Current.DeleteProjectSiteUserAsync(
                                user.ProjectId, user.AccountId, cancellationToken);

                if (success)
                {
                    // Removing from the source list also drops the user from FilteredUsers and
                    // updates ProjectSiteUserCount.
                    ProjectSiteUsers.Remove(user);
                }

                return success;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Only project managers reach the confirmation step; any other role gets an "Access
        /// denied." user error, and CheckDeleteCommand is not run.
        /// </summary>
        void NavigateToDeleteConfirmation(ProjectSiteUser selectedUser)
        {
            if (CurrentProjectRole != ProjectSiteRoleType.ProjectManager)
            {
                UserError.Throw("Access denied.");

                return;
            }

            CheckDeleteCommand.Execute(selectedUser);
        }
    }
}
