/*
 * View models for assigning people to project sites. ProjectSiteUser wraps an existing assignment
 * and derives a display name, a role label, a comma-joined site list and an accepted flag from its
 * own properties. ProjectSiteUserInvite holds the data for a new invite: the person's details, the
 * role, and the chosen site IDs together with their per-site commission and rate entries.
 * SelectSitesList loads a project's sites for a given role, pre-selects the ones already on the
 * parent's invite, and on Done writes the selection back into that invite. In every class the
 * derived properties are wired in RegisterObservables with WhenAnyValue and ToProperty, so they
 * recompute whenever their source properties change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Extensions;
using ValroNix.Models;
using ValroNix.MobileCore.Validators.ProjectSiteUsers;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using Acr.UserDialogs;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    /// <summary>
    /// View model for one person's existing assignment to a project, with an optional site, an
    /// account and an invite status.
    /// </summary>
    public class ProjectSiteUser : ViewModelBase<ProjectSiteUser>
    {

        /// <summary>
        /// One validator instance serves every read of the Validator property.
        /// </summary>
        readonly ProjectSiteUserValidator _validator = new ProjectSiteUserValidator();

        int _projectSiteUserId;

        public int ProjectSiteUserId
        {
            get
            {
                return _projectSiteUserId;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _projectSiteUserId, value);
            }
        }

        int _projectId;

        public int ProjectId
        {
            get
            {
                return _projectId;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _projectId, value);
            }
        }

        int? _siteId;

        public int? SiteId
        {
            get
            {
                return _siteId;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _siteId, value);
            }
        }

        int _accountId;

        public int AccountId
        {
            get
            {
                return _accountId;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _accountId, value);
            }
        }

        Account _account;

        public Account Account
        {
            get
            {
                return _account;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _account, value);
            }
        }

        InviteStatusType _inviteStatus;

        public InviteStatusType InviteStatus
        {
            get
            {
                return _inviteStatus;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _inviteStatus, value);
            }
        }

        bool _hasAcceptedInvite;

        public bool HasAcceptedInvite
        {
            get
            {
                return _hasAcceptedInvite;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _hasAcceptedInvite, value);
            }
        }

        ProjectSiteRoleType _projectSiteRole;

        public ProjectSiteRoleType ProjectSiteRole
        {
            get
            {
                return _projectSiteRole;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _projectSiteRole, value);
            }
        }

        IList<string> _sites;

        public IList<string> Sites
        {
            get
            {
                return _sites;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _sites, value);
            }
        }

        /// <summary>
        /// Backing helper for SitesFormatted, which is kept in sync with Sites in
        /// RegisterObservables.
        /// </summary>
        ObservableAsPropertyHelper<string> _sitesFormatted;

        public string SitesFormatted
        {
            get
            {
                return _sitesFormatted.Value;
            }
        }

        /// <summary>
        /// Both commands emit this instance, so whatever subscribes to them learns which user the
        /// action was taken on.
        /// </summary>
        public ReactiveCommand<ProjectSiteUser> AcceptCommand { get; private set; }

        public ReactiveCommand<ProjectSiteUser> DeleteCommand { get; private set; }

        ObservableAsPropertyHelper<string> _name;

        public string Name
        {
            get
            {
                return _name.Value;
            }
        }

        ObservableAsPropertyHelper<string> _projectSiteRoleField;

        public string ProjectSiteRoleField
        {
            get
            {
                return _projectSiteRoleField.Value;
            }
        }

        /// <summary>
        /// With no Account the fallback string is used. Otherwise the first and last names are
        /// joined and trimmed, so FirstName "Ana" with a null LastName formats as "Ana " and
        /// returns "Ana".
        /// </summary>
        public override string Title
        {
            get
            {
                if (Account == null)
                {
                    return Strings.ProjectSiteUser_Title;
                }

                return string.Format("{0} {1}", Account.FirstName, Account.LastName).Trim();
            }
        }

        public override AbstractValidator<ProjectSiteUser> Validator
        {
            get
            {
                return _validator;
            }
        }

        public ProjectSiteUser()
        {
        }

        /// <summary>
        /// Every new assignment starts with the Installer role until a caller sets another.
        /// </summary>
        protected override void Initialize()
        {
            ProjectSiteRole = ProjectSiteRoleType.Installer;
        }

        protected override void RegisterObservables()
        {

            // No work is done here; the command just hands back this instance.
            AcceptCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(this);
            });

            DeleteCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(this);
            });

            // Name follows both parts of Account's name. Trim drops the separating space when
            // either part is missing.
            this.WhenAnyValue(vm => vm.Account.FirstName, vm => vm.Account.LastName, (firstName, lastName) => 
            {
                return string.Format("{0} {1}", firstName, lastName).Trim();
            }).ToProperty(this, vm => vm.Name, out _name);

            // Unknown yields an empty label so nothing is shown for it; every other role uses its
            // readable text.
            this.WhenAnyValue(vm => vm.ProjectSiteRole, role =>
            {
                return role == ProjectSiteRoleType.Unknown ? string.Empty : role.ToReadableString();
            }).ToProperty(this, vm => vm.ProjectSiteRoleField, out _projectSiteRoleField);

            // Sites starts unset, because nothing in this class assigns it; unset joins as empty.
            this.WhenAnyValue(vm => vm.Sites).Select(sites =>
            {
                return string.Join(", ", sites ?? new List<string>());
            }).ToProperty(this, vm => vm.SitesFormatted, out _sitesFormatted);

            // HasAcceptedInvite is true only while InviteStatus is Accepted. It is set on the main
            // thread scheduler, so it can trail a change to InviteStatus made on another thread.
            this.WhenAnyValue(vm => vm.InviteStatus)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(status =>
                {
                    HasAcceptedInvite = status == InviteStatusType.Accepted;
                });
        }
    }

    /// <summary>
    /// Form-side view model for inviting a person to a project, with one entry per chosen site
    /// carrying commission and rate values.
    /// </summary>
    public class ProjectSiteUserInvite : ViewModelBase<ProjectSiteUserInvite>
    {

        string _firstName;
        string _lastName;
        string _email;
        string _cellPhone;
        ProjectSiteRoleType _projectSiteRole;
        ReactiveList<int> _siteIds;
        ReactiveList<SiteAccountInvite> _sites;
        InviteStatusType _inviteStatus;
        string _inviteNotes;
        string _responseNotes;
        bool _isProjectOwner;

        ObservableAsPropertyHelper<string> _name;
        ObservableAsPropertyHelper<string> _projectSiteRoleField;

        /// <summary>
        /// Built in the constructor so its rules can depend on whether the invite is for a new
        /// user.
        /// </summary>
        readonly ProjectSiteUserInviteValidator _validator;

        public string FirstName
        {
            get
            {
                return _firstName;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _firstName, value);
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _lastName, value);
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _email, value == null ? null : value.Trim());
            }
        }

        public string CellPhone
        {
            get
            {
                return _cellPhone;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _cellPhone, value);
            }
        }

        public ProjectSiteRoleType ProjectSiteRole
        {
            get
            {
                return _projectSiteRole;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _projectSiteRole, value);
            }
        }

        /// <summary>
        /// Holds the IDs of the entries in Sites. SelectSitesList.ValidateAndMap refills both lists
        /// together so they match.
        /// </summary>
        public ReactiveList<int> SiteIds
        {
            get
            {
                return _siteIds;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _siteIds, value);
            }
        }

        public ReactiveList<SiteAccountInvite> Sites
        {
            get
            {
                return _sites;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _sites, value);
            }
        }

        public InviteStatusType InviteStatus
        {
            get
            {
                return _inviteStatus;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _inviteStatus, value);
            }
        }

        public string InviteNotes
        {
            get
            {
                return _inviteNotes;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _inviteNotes, value);
            }
        }

        public string ResponseNotes
        {
            get
            {
                return _responseNotes;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _responseNotes, value);
            }
        }

        public bool IsProjectOwner
        {
            get
            {
                return _isProjectOwner;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _isProjectOwner, value);
            }
        }

        public string Name
        {
            get
            {
                return _name.Value;
            }
        }

        public string ProjectSiteRoleField
        {
            get
            {
                return _projectSiteRoleField.Value;
            }
        }

        public override string Title
        {
            get
            {
                return string.Empty;
            }
        }

        public override AbstractValidator<ProjectSiteUserInvite> Validator
        {
            get
            {
                return _validator;
            }
        }

        /// <summary>
        /// Without an argument the invite is treated as not for a new user.
        /// </summary>
        public ProjectSiteUserInvite() : this(false)
        {
        }

        public ProjectSiteUserInvite(bool isNewUser)
        {
            _validator = new ProjectSiteUserInviteValidator(isNewUser);
        }

        /// <summary>
        /// Starting both lists empty rather than null lets SelectSitesList call Clear, AddRange and
        /// FirstOrDefault on them directly.
        /// </summary>
        protected override void Initialize()
        {
            SiteIds = new ReactiveList<int>();
            Sites = new ReactiveList<SiteAccountInvite>();

            ProjectSiteRole = ProjectSiteRoleType.Installer;
        }

        protected override void RegisterObservables()
        {

            // Unlike ProjectSiteUser.Name this is not trimmed, so "Ana" with a null last name
            // gives "Ana ".
            this.WhenAnyValue(vm => vm.FirstName, vm => vm.LastName, (fname, lname) =>
            {
                return string.Format("{0} {1}", fname, lname);
            }).ToProperty(this, vm => vm.Name, out _name);

            // Same role-label rule as ProjectSiteUser: Unknown maps to an empty string.
            this.WhenAnyValue(vm => vm.ProjectSiteRole, roleType =>
            {
                return roleType == ProjectSiteRoleType.Unknown ? string.Empty : roleType.ToReadableString();
            }).ToProperty(this, vm => vm.ProjectSiteRoleField, out _projectSiteRoleField);
        }
    }

    /// <summary>
    /// Site picker for an AddEditProjectSiteUser. It lists every site in the parent's project and
    /// pushes the ticked ones back into the parent's invite.
    /// </summary>
    public class SelectSitesList : ViewModelBase<SelectSitesList>
    {

        AddEditProjectSiteUser _addEditParent;

        public AddEditProjectSiteUser AddEditParent
        {
            get
            {
                return _addEditParent;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _addEditParent, value);
            }
        }

        int _projectId;

        public int ProjectId
        {
            get
            {
                return _projectId;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _projectId, value);
            }
        }

        public ReactiveList<SiteAccountInvite> AvailableSites { get; private set; }
        #region Abstract Member Implementations

        public override string Title { get { return string.Empty; } }

        /// <summary>
        /// No validator is supplied; the selection is checked in ValidateAndMap instead.
        /// </summary>
        public override AbstractValidator<SelectSitesList> Validator
        {
            get
            {
                return null;
            }
        }

        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<Unit> DoneCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        #endregion
        /// <summary>
        /// The role chosen on the parent form. It decides which commission fields each site shows
        /// and which rate set the site defaults come from; null is treated as neither Technician
        /// nor RiTechnician.
        /// </summary>
        readonly ProjectSiteRoleType? _role;
        public SelectSitesList(AddEditProjectSiteUser parent, ProjectSiteRoleType? role)
        {

            // A parent is required because ProjectId is copied from it straight away.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            _role = role;
            AddEditParent = parent;
            ProjectId = parent.ProjectId;
        }

        protected override void Initialize()
        {
            AvailableSites = new ReactiveList<SiteAccountInvite>();
        }

        protected override void RegisterObservables()
        {
            // The result is true once sites are loaded and false when the repository returns null.
            // Each execution uses a fresh token.
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await LoadAsync(new System.Threading.CancellationTokenSource().Token);
            });

            // If validation fails, the parent invite is left unchanged and no navigation happens.
            // Otherwise NavigateBackCommand is executed; its own handler only emits Unit, so the
            // response comes from its subscribers.
            DoneCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                if (!ValidateAndMap())
                {
                    return await Task.FromResult(Unit.Default);
                }

                NavigateBackCommand.Execute(null);

                return await Task.FromResult(Unit.Default);
            });

            // Assigned after DoneCommand, but it is only read while DoneCommand runs, by which
            // point it is set.
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });
        }

        /// <summary>
        /// IsLoading stays true for the whole load and is reset in finally even when the repository
        /// call throws.
        /// </summary>
        protected async Task<bool> LoadAsync(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                IsLoading = true;

                var sites = await ValroNixRepository.Current.LoadAllSitesAsync(ProjectId, cancellationToken);

                if (sites == null)
                {
                    return false;
                }

				// Per-site rates and percent flags come from the RiTech set for the RiTechnician
				// role and from the Rentarel set for every other role, including a null role.
				var isRiTechRole = _role == ProjectSiteRoleType.RiTechnician;

				// ShowSingleCommission is always true for Technician. Otherwise it is true only
				// for retail sites, except when a RiTechnician site has a nonzero
				// RetailRiTechFlatRate. For example, a retail site with flat rate 25 and role
				// RiTechnician gives false, while a flat rate of null or 0 gives true. Non-retail
				// sites show per-car-type commissions for every role except Technician.
				var siteInvites = sites.Select(o =>
				{
					return new SiteAccountInvite
					{
						SiteId = o.SiteId,
						SiteName = o.Name,
						ShowSingleCommission = _role == ProjectSiteRoleType.Technician || (
							o.IsRetail && (!isRiTechRole || (isRiTechRole && (!o.RetailRiTechFlatRate.HasValue || o.RetailRiTechFlatRate.Value == 0))
						)),
						ShowCommissionsPerCarType = !o.IsRetail && _role != ProjectSiteRoleType.Technician,
						TechRateCar = isRiTechRole ? o.RiTechRateCar : o.RentarelTechRateCar,
						TechRateSuv = isRiTechRole ? o.RiTechRateSuv : o.RentarelTechRateSuv,
						TechRateVan = isRiTechRole ? o.RiTechRateVan : o.RentarelTechRateVan,
						TechRateTruck = isRiTechRole ? o.RiTechRateTruck : o.RentarelTechRateTruck,
						IsTechRateCarPercent = isRiTechRole ? o.IsRiTechRateCarPercent : o.IsRentarelTechRateCarPercent,
						IsTechRateSuvPercent = isRiTechRole ? o.IsRiTechRateSuvPercent : o.IsRentarelTechRateSuvPercent,
						IsTechRateVanPercent = isRiTechRole ? o.IsRiTechRateVanPercent : o.IsRentarelTechRateVanPercent,
						IsTechRateTruckPercent = isRiTechRole ? o.IsRiTechRateTruckPercent : o.IsRentarelTechRateTruckPercent
					};
				});

                // Per-item change notifications are held back until the clear, the add and the
                // copying loop have all finished, so views see one refresh instead of one event
                // per site.
                using (AvailableSites.SuppressChangeNotifications())
                {
					// siteInvites is a deferred LINQ query, so the SiteAccountInvite objects are
					// built here, inside AddRange on the main thread. They are not built when
					// the query is declared.
					await Observable.Start(() =>
					{
						AvailableSites.Clear();
						AvailableSites.AddRange(siteInvites);
						
						// Sites already on the parent invite are ticked and take their saved
						// commission, manager flag and rates. These override the defaults just
						// copied from the site record, so reopening the picker keeps earlier
						// edits.
						foreach (var site in AvailableSites)
						{
							if (AddEditParent == null)
							{
								break;
							}

							// If the invite lists a site ID twice, the first entry wins.
							var invite = AddEditParent.ProjectSiteUserInvite.Sites.FirstOrDefault(o => o.SiteId == site.SiteId);

							if (invite == null)
							{
								continue;
							}

							site.IsSelected = true;
							site.Commission = invite.Commission;
							site.IsSiteManager = invite.IsSiteManager;
							site.TechRateCar = invite.TechRateCar;
							site.IsTechRateCarPercent = invite.IsTechRateCarPercent;
							site.TechRateSuv = invite.TechRateSuv;
							site.IsTechRateSuvPercent = invite.IsTechRateSuvPercent;
							site.TechRateVan = invite.TechRateVan;
							site.IsTechRateVanPercent = invite.IsTechRateVanPercent;
							site.TechRateTruck = invite.TechRateTruck;
							site.IsTechRateTruckPercent = invite.IsTechRateTruckPercent;
						}
					}, RxApp.MainThreadScheduler);
                }

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Returns false and shows an alert when any ticked site that needs a single commission has
        /// none; the parent is not touched in that case. With no parent there is nothing to write,
        /// so the check alone decides the result.
        /// </summary>
        public bool ValidateAndMap()
        {
            //validate site list for commission not being set
            if (AvailableSites.Any(o => o.IsSelected && o.ShowSingleCommission && !o.Commission.HasValue))
            {
                UserDialogs.Instance.Alert("Commission is not set");
                return false;
            }

            if (AddEditParent == null)
            {
				return true;
            }

			// Both lists are cleared first so the new selection replaces the old one instead of
			// being appended to it.
			AddEditParent.ProjectSiteUserInvite.SiteIds.Clear();
			AddEditParent.ProjectSiteUserInvite.Sites.Clear();

			// If sites 3 and 7 are ticked, SiteIds becomes [3, 7] and Sites gets those two
			// entries. Sites holds the same SiteAccountInvite instances as AvailableSites.
			AddEditParent.ProjectSiteUserInvite.SiteIds.AddRange(AvailableSites.Where(o => o.IsSelected).Select(o => o.SiteId));
			AddEditParent.ProjectSiteUserInvite.Sites.AddRange(AvailableSites.Where(o => o.IsSelected));

            return true;
        }
    }
}
