/*
 * A screen model for adding a user to a project or editing one, covering the user's role, assigned
 * sites and per-site commission settings. LoadAsync fills the invite, project, role list and site
 * list from ValroNixRepository. Reactive subscriptions in RegisterObservables keep the invite's
 * contact fields, the sites summary text and the per-site rate fields in step with user edits.
 * TrySaveCommand validates the invite, then fires SaveCommand, which may ask for confirmation
 * before saving and navigating back. Navigation and picker steps are exposed as no-op commands
 * whose execution is the signal that subscribers react to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.Models;
using ReactiveUI;
using ValroNix.MobileCore.Values;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    public class AddEditProjectSiteUser : ViewModelBase<AddEditProjectSiteUser>
    {
        private int _projectId;
        private int? _siteId;
        private int? _accountId;

        private string _sitesField;
        private Account _currentUser;
        private ObservableAsPropertyHelper<bool> _isNewProjectSiteUser;
        private ObservableAsPropertyHelper<bool> _isFromSite;
        private ObservableAsPropertyHelper<bool> _isFromProject;
        private ObservableAsPropertyHelper<bool> _isNewOrFromSite;
        private string _title;
        /// <summary>
        /// Role seen on the previous emission of the role subscription, so a change can be judged
        /// by both its old and new value. It is null until the first emission, which only records
        /// the role.
        /// </summary>
        private ProjectSiteRoleType? _previousSelectedRole;

        public int ProjectId { get => _projectId; set => this.RaiseAndSetIfChanged(ref _projectId, value); }
        public int? SiteId { get => _siteId; set => this.RaiseAndSetIfChanged(ref _siteId, value); }
        public int? AccountId { get => _accountId; set => this.RaiseAndSetIfChanged(ref _accountId, value); }

        public ProjectSiteUserInvite ProjectSiteUserInvite { get; private set; }

        public string SitesField { get => _sitesField; set => this.RaiseAndSetIfChanged(ref _sitesField, value); }

        public Project Project { get; private set; }

        public Account CurrentUser { get => _currentUser; set => this.RaiseAndSetIfChanged(ref _currentUser, value); }

        public ReactiveList<ProjectSiteRoleWrapper> AvailableRoles { get; private set; }

        public ReactiveList<Site> AvailableSites { get; private set; }

        public bool IsNewProjectSiteUser => _isNewProjectSiteUser.Value;
        public bool IsFromSite => _isFromSite.Value;
        public bool IsFromProject => _isFromProject.Value;
        public bool IsNewOrFromSite => _isNewOrFromSite.Value;

        public override string Title => _title;

        /// <summary>
        /// Title is a read-only override, so this raises the change under the name Title rather
        /// than a setter's name.
        /// </summary>
        public void SetTitle(string value)
        {
            this.RaiseAndSetIfChanged(ref _title, value, nameof(Title));
        }

        /// <summary>
        /// The screen has no validator of its own; every validity check runs
        /// ProjectSiteUserInvite.Validator against the invite.
        /// </summary>
        public override AbstractValidator<AddEditProjectSiteUser> Validator => null;

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<Tuple<bool, string>> TrySaveCommand { get; private set; }
        public ReactiveCommand<Tuple<bool, string>> SaveCommand { get; private set; }
        public ReactiveCommand<Unit> ImportExistingContactCommand { get; private set; }
        public ReactiveCommand<Unit> SearchUsersCommand { get; private set; }
        public ReactiveCommand<Unit> SelectSitesCommand { get; private set; }
        public ReactiveCommand<Unit> SitesSelectedCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<Unit> PresentSelectContactsCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToSearchUsersCommand { get; private set; }
        public ReactiveCommand<Unit> PresentSelectSitesCommand { get; private set; }

        public AddEditProjectSiteUser(int projectId, int? siteId = null, int? accountId = null)
        {
            ProjectId = projectId;
            SiteId = siteId;
            AccountId = accountId;
        }

        protected override void Initialize()
        {
            _title = Strings.AddEditProjectSiteUser_Title;

            CurrentUser = new Account();
            // Passes true when no AccountId was given, the same test that later decides between
            // new and existing in SaveAsync.
            ProjectSiteUserInvite = new ProjectSiteUserInvite(!AccountId.HasValue);
            Project = new Project();

            AvailableRoles = new ReactiveList<ProjectSiteRoleWrapper>();
            AvailableSites = new ReactiveList<Site>();
        }

        protected override void RegisterObservables()
        {
            // Each run gets a fresh token source that nothing else holds, so the token passed to
            // LoadAsync is never cancelled from here.
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync(new CancellationTokenSource().Token));

            // Can execute only while IsLoading is false. The returned tuple reports whether
            // validation passed, with the first error message or a fallback text; it is not the
            // save result, which SaveCommand produces.
            TrySaveCommand = ReactiveCommand.CreateAsyncTask(this.WhenAnyValue(x => x.IsLoading).Select(loading => !loading),
                                                             _ =>
                                                             {
                                                                 var validationResult = ProjectSiteUserInvite.Validator.Validate(ProjectSiteUserInvite);
                                                                 if (validationResult.IsValid == false)
                                                                 {
                                                                     var error = validationResult.Errors.FirstOrDefault();
                                                                     return Task.FromResult(new Tuple<bool, string>(false, error?.ErrorMessage ?? "Please review submission"));
                                                                 }

                                                                 // SaveCommand is started without being awaited, so
                                                                 // this command returns (true, empty) as soon as the
                                                                 // invite is valid, while saving goes on separately.
                                                                 if (!IsLoading)
                                                                     SaveCommand.Execute(null);

                                                                 return Task.FromResult(new Tuple<bool, string>(true, string.Empty));
                                                             });
            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await SaveAsync(new CancellationTokenSource().Token));

            // The next three commands only forward to the Present or NavigateTo commands. Those
            // are assigned further down, which works because each lambda reads the property when
            // it runs, not when it is created.
            ImportExistingContactCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                PresentSelectContactsCommand.Execute(null);
                return await Task.FromResult(Unit.Default);
            });

            SearchUsersCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                NavigateToSearchUsersCommand.Execute(null);
                return await Task.FromResult(Unit.Default);
            });

            SelectSitesCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                PresentSelectSitesCommand.Execute(null);
                return await Task.FromResult(Unit.Default);
            });

            SitesSelectedCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                UpdateSitesField();
                return await Task.FromResult(Unit.Default);
            });

            // These four commands do nothing themselves and return Unit; their execution is the
            // event that subscribers observe.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
            PresentSelectContactsCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
            PresentSelectSitesCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
            NavigateToSearchUsersCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));

            // WhenAnyObservable follows the invite's SiteIds list, so any add or remove rebuilds
            // the SitesField summary.
            this.WhenAnyObservable(x => x.ProjectSiteUserInvite.SiteIds.Changed)
                .Subscribe(_ => UpdateSitesField());

            // Recomputes per-site commission display flags when the role changes to or from
            // ScannerSales or Rep, and copies tech rates only when Rep is involved. For example,
            // Rep to ScannerSales sets ShowSingleCommission true, ShowCommissionsPerCarType false,
            // and copies the Rentarel rates.
            this.WhenAnyValue(x => x.ProjectSiteUserInvite.ProjectSiteRole)
                .Subscribe(role =>
                {
                    if (_previousSelectedRole.HasValue)
                    {
                        var isRepSwitch = _previousSelectedRole == ProjectSiteRoleType.Rep || role == ProjectSiteRoleType.Rep;
                        if (isRepSwitch || _previousSelectedRole == ProjectSiteRoleType.ScannerSales || role == ProjectSiteRoleType.ScannerSales)
                        {
                            var isRiTechRoleSelected = role == ProjectSiteRoleType.Rep;
                            foreach (var siteInvite in ProjectSiteUserInvite.Sites)
                            {
                                // Site invites whose SiteId is not in AvailableSites are left
                                // untouched.
                                var site = AvailableSites.FirstOrDefault(o => o.SiteId == siteInvite.SiteId);
                                if (site == null) continue;

                                // The && binds before ||: single commission shows for
                                // ScannerSales, or for a retail site unless Rep is chosen and the
                                // site has a nonzero RetailRiTechFlatRate. For example, Rep with a
                                // retail flat rate of 5 gives false; with 0 or no value it gives
                                // true.
                                siteInvite.ShowSingleCommission = role == ProjectSiteRoleType.ScannerSales
                                                                  || site.IsRetail
                                                                  && (!isRiTechRoleSelected
                                                                      || isRiTechRoleSelected && (!site.RetailRiTechFlatRate.HasValue || site.RetailRiTechFlatRate.Value == 0));
                                siteInvite.ShowCommissionsPerCarType = !site.IsRetail && role != ProjectSiteRoleType.ScannerSales;
                                // Only a switch into or out of Rep replaces the tech rates; a
                                // change involving only ScannerSales keeps them.
                                if (!isRepSwitch) continue;

                                // Rep takes the site's RiTech rates and percent flags; any other
                                // role takes the Rentarel ones.
                                siteInvite.TechRateCar = isRiTechRoleSelected ? site.RiTechRateCar : site.RentarelTechRateCar;
                                siteInvite.TechRateSuv = isRiTechRoleSelected ? site.RiTechRateSuv : site.RentarelTechRateSuv;
                                siteInvite.TechRateVan = isRiTechRoleSelected ? site.RiTechRateVan : site.RentarelTechRateVan;
                                siteInvite.TechRateTruck = isRiTechRoleSelected ? site.RiTechRateTruck : site.RentarelTechRateTruck;
                                siteInvite.IsTechRateCarPercent = isRiTechRoleSelected ? site.IsRiTechRateCarPercent : site.IsRentarelTechRateCarPercent;
                                siteInvite.IsTechRateSuvPercent = isRiTechRoleSelected ? site.IsRiTechRateSuvPercent : site.IsRentarelTechRateSuvPercent;
                                siteInvite.IsTechRateVanPercent = isRiTechRoleSelected ? site.IsRiTechRateVanPercent : site.IsRentarelTechRateVanPercent;
                                siteInvite.IsTechRateTruckPercent = isRiTechRoleSelected ? site.IsRiTechRateTruckPercent : site.IsRentarelTechRateTruckPercent;
                            }
                        }
                    }

                    _previousSelectedRole = role;
                });

            // Copies contact fields from CurrentUser into the invite when at least one of the four
            // is non-empty. All four are copied together, so an empty field overwrites the
            // invite's value; with only FirstName "Ann" set, the invite's LastName, Email and
            // CellPhone become empty or null.
            this.WhenAnyValue(
                    x => x.CurrentUser.FirstName,
                    x => x.CurrentUser.LastName,
                    x => x.CurrentUser.EmailAddress,
                    x => x.CurrentUser.CellPhone
                )
                .Where(x => !string.IsNullOrEmpty(x.Item1)
                            || !string.IsNullOrEmpty(x.Item2)
                            || !string.IsNullOrEmpty(x.Item3)
                            || !string.IsNullOrEmpty(x.Item4))
                .Subscribe(tuple =>
                {
                    ProjectSiteUserInvite.FirstName = tuple.Item1;
                    ProjectSiteUserInvite.LastName = tuple.Item2;
                    ProjectSiteUserInvite.Email = tuple.Item3;
                    ProjectSiteUserInvite.CellPhone = tuple.Item4;
                });

            // Validity is re-evaluated when a contact field or IsLoading changes and is forced to
            // false while loading. Edits to the role or sites alone do not trigger this.
            this.WhenAnyValue(
                    vm => vm.ProjectSiteUserInvite.FirstName,
                    vm => vm.ProjectSiteUserInvite.LastName,
                    vm => vm.ProjectSiteUserInvite.Email,
                    vm => vm.ProjectSiteUserInvite.CellPhone,
                    vm => vm.IsLoading,
                    (fname, lname, email, cellphone, isLoading) =>
                    {
                        if (isLoading) return false;
                        var validationResult = ProjectSiteUserInvite.Validator.Validate(ProjectSiteUserInvite);
                        return validationResult.IsValid;
                    }
                )
                .ToProperty(this, vm => vm.IsValid, out _isValid, false);

            // Starts as true before the first emission; no AccountId means a new user.
            this.WhenAnyValue(x => x.AccountId, accountId => !accountId.HasValue)
                .ToProperty(this, vm => vm.IsNewProjectSiteUser, out _isNewProjectSiteUser, true);

            this.WhenAnyValue(x => x.SiteId, siteId => siteId.HasValue)
                .ToProperty(this, vm => vm.IsFromSite, out _isFromSite);

            this.WhenAnyValue(x => x.SiteId, siteId => !siteId.HasValue)
                .ToProperty(this, vm => vm.IsFromProject, out _isFromProject);

            // True when adding a new user or when a SiteId was given; for AccountId 7 and no
            // SiteId it is false.
            this.WhenAnyValue(x => x.AccountId, x => x.SiteId, (accountId, siteId) => !accountId.HasValue || siteId.HasValue)
                .ToProperty(this, vm => vm.IsNewOrFromSite, out _isNewOrFromSite);
        }

        /// <summary>
        /// Order matters: the invite is loaded before the project, roles and sites, and
        /// UpdateSitesField runs only after AvailableSites is filled, because it takes names from
        /// that list. An early return of false leaves whatever was already filled in place, and the
        /// finally block still clears IsLoading.
        /// </summary>
        protected async Task<bool> LoadAsync(CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;

                if (AccountId.HasValue)
                {
                    // Only an existing user has an invite to load; a missing invite ends the load
                    // with false before the project is read.
                    var invite = await ValroNixRepository.Current.LoadProjectSiteUserInviteAsync(ProjectId, AccountId.Value, cancellationToken);
                    if (invite == null)
                        return false;
                    ProjectSiteUserInvite.Remap(invite);
                }

                var project = await ValroNixRepository.Current.LoadProject(ProjectId, cancellationToken);
                if (project == null)
                    return false;
                Project.Remap(project);

                var roleTypes = new List<ProjectSiteRoleType>();
                foreach (ProjectSiteRoleType roleType in Enum.GetValues(typeof(ProjectSiteRoleType)))
                {
                    roleTypes.Add(roleType);
                }

                // Lists every enum value except Unusable, in the order Enum.GetValues returns
                // them. Change notifications are suppressed while the list is rebuilt.
                using (AvailableRoles.SuppressChangeNotifications())
                {
                    AvailableRoles.Clear();
                    AvailableRoles.AddRange(roleTypes.Where(r => r != ProjectSiteRoleType.Unusable).Select(x => new ProjectSiteRoleWrapper(x)));
                }

                var availableSites = await ValroNixRepository.Current.LoadAllSitesAsync(ProjectId, cancellationToken);
                if (availableSites == null)
                    return false;

                using (AvailableSites.SuppressChangeNotifications())
                {
                    AvailableSites.Clear();
                    AvailableSites.AddRange(availableSites);
                }

                // The site a new user was opened from is preselected; an existing user keeps the
                // sites from the loaded invite.
                if (!AccountId.HasValue)
                {
                    if (SiteId.HasValue)
                        ProjectSiteUserInvite.SiteIds.Add(SiteId.Value);
                }

                UpdateSitesField();

                // The title changes from the default string only when the invite has a non-blank
                // Name.
                if (ProjectSiteUserInvite != null && !string.IsNullOrWhiteSpace(ProjectSiteUserInvite.Name))
                    SetTitle(ProjectSiteUserInvite.Name);

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        public bool IsRiTechRoleSelected => ProjectSiteUserInvite?.ProjectSiteRole == ProjectSiteRoleType.Rep;
        public ProjectSiteRoleType? SelectedRole => ProjectSiteUserInvite?.ProjectSiteRole;

        /// <summary>
        /// For the Rep role, asks for confirmation when any selected site has neither a
        /// RetailRiTechFlatRate nor a RiTechRateCar. More than one site loads all project sites and
        /// filters them by id, one site loads that site alone, and no site skips the check.
        /// </summary>
        protected async Task<Tuple<bool, string>> SaveAsync(CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;

                if (ProjectSiteUserInvite.ProjectSiteRole == ProjectSiteRoleType.Rep)
                {
                    IEnumerable<Site> selectedSites = null;
                    var siteIds = ProjectSiteUserInvite.SiteIds.ToList();

                    if (siteIds.Count() > 1)
                    {
                        var sites = await ValroNixRepository.Current.LoadAllSitesAsync(ProjectId, CancellationToken);
                        selectedSites = sites.Where(s => siteIds.Any(id => id == s.SiteId));
                    }
                    else if (siteIds.Count() == 1)
                    {
                        var site = await ValroNixRepository.Current.LoadSiteAsync(siteIds.First(), CancellationToken);
                        selectedSites = new List<Site>
                        {
                            site
                        };
                    }

                    if (selectedSites != null && selectedSites.Any(o => !o.RetailRiTechFlatRate.HasValue && !o.RiTechRateCar.HasValue))
                    {
                        var confirmResult = await UserDialogs.Instance.ConfirmAsync("One or more site has no R&I Tech Rate set. Do you want to continue?");
                        if (!confirmResult)
                        {
                            // Declining returns (true, empty) without saving and without
                            // navigating back.
                            return new Tuple<bool, string>(true, string.Empty);
                        }
                    }
                }

                // The second argument is true when no AccountId was given, marking the invite as
                // new.
                var saveResult = await ValroNixRepository.Current.SaveProjectSiteUserInviteAsync(ProjectId, !AccountId.HasValue, ProjectSiteUserInvite, cancellationToken);

                // Navigation back happens only when the first tuple item is true; the tuple is
                // returned as is either way.
                if (saveResult.Item1)
                    NavigateBackCommand.Execute(null);

                return saveResult;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Names follow the order of AvailableSites, not of SiteIds, and ids with no matching site
        /// are left out; with no match the field becomes an empty string.
        /// </summary>
        private void UpdateSitesField()
        {
            SitesField = string.Join(", ", AvailableSites.Where(x => ProjectSiteUserInvite.SiteIds.Contains(x.SiteId)).Select(x => x.Name));
        }
    }
}
