/*
 * Holds the data shown for one project site user and turns it into display text. The constructor
 * stores the project, account and optional site ids. Initialize creates empty invite, project and
 * site objects that later steps fill in place. LoadCommand runs LoadAsync, which fetches the
 * site-manager flag, role, invite, project and site list in that order and stops with false at the
 * first null. UpdateSitesField then builds a comma-separated site list and a per-site rate summary
 * from the invite and the site list. CanEdit follows the role and IsSiteManager through a
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.Models;
using System.Text;
using System.Threading;
using ValroNix.MobileCore.Extensions;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    public class ViewProjectSiteUser : ViewModelBase<ViewProjectSiteUser>
    {
        private int _projectId;
        private int? _siteId;
        private int _accountId;
        /// <summary>
        /// Comma-separated names of the invited sites, in the order they appear in Sites.
        /// </summary>
        private string _sitesField;
        /// <summary>
        /// Multi-line rate summary for each invited site, rebuilt only when the invite lists sites.
        /// </summary>
        private string _siteInformation;
        private ProjectSiteRoleType _currentProjectSiteRole;
        private bool _canEdit;
        private bool _isSiteManager;
        private string _title;

        public int ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        public int? SiteId
        {
            get { return _siteId; }
            set { this.RaiseAndSetIfChanged(ref _siteId, value); }
        }

        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        public string SitesField
        {
            get { return _sitesField; }
            set { this.RaiseAndSetIfChanged(ref _sitesField, value); }
        }

        public string SiteInformation
        {
            get { return _siteInformation; }
            set { this.RaiseAndSetIfChanged(ref _siteInformation, value); }
        }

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

        /// <summary>
        /// LoadAsync copies into these instances through Remap and Clear/AddRange and does not
        /// replace them, so anything bound to them keeps the same object.
        /// </summary>
        public ProjectSiteUserInvite ProjectSiteUserInvite { get; private set; }
        public Projects.Project Project { get; private set; }
        public ReactiveList<Sites.Site> Sites { get; private set; }

        public override string Title
        {
            get { return _title; }
        }
        /// <summary>
        /// Title has only a getter, so change notification for it is raised here by name.
        /// Initialize writes _title directly and raises none.
        /// </summary>
        public void SetTitle(string value)
        {
            this.RaiseAndSetIfChanged(ref _title, value, "Title");
        }

        public override AbstractValidator<ViewProjectSiteUser> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<Unit> EditProjectSiteUserCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }
        public ReactiveCommand<Unit> NavigateToAddEditProjectSiteUserCommand { get; private set; }

        /// <summary>
        /// Only stores the ids. ProjectId is used in every repository call, AccountId selects the
        /// invite and SiteId is passed to the role lookup.
        /// </summary>
        public ViewProjectSiteUser(int projectId, int accountId, int? siteId = null)
        {
            this.ProjectId = projectId;
            this.AccountId = accountId;
            this.SiteId = siteId;
        }

        /// <summary>
        /// The objects created here must exist before the SiteIds subscription and UpdateSitesField
        /// read them and before LoadAsync remaps into them.
        /// </summary>
        protected override void Initialize()
        {
            _title = "Project Site User";
            this.ProjectSiteUserInvite = new ProjectSiteUserInvite();
            this.Project = new Projects.Project();
            this.Sites = new ReactiveList<Sites.Site>();
        }

        protected override void RegisterObservables()
        {
            // The result is true only when every repository call in LoadAsync returned data.
            this.LoadCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await LoadAsync(new CancellationTokenSource().Token);
            });

            this.EditProjectSiteUserCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // Runs the navigation command with no parameter, then completes at once with Unit.
                this.NavigateToAddEditProjectSiteUserCommand.Execute(null);
                return await Task.FromResult(Unit.Default);
            });

            this.NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            this.NavigateToAddEditProjectSiteUserCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await Task.FromResult(Unit.Default);
            });

            // WhenAnyValue emits the current value on subscription, so UpdateSitesField runs once
            // immediately and again whenever the invite's SiteIds changes.
            this.WhenAnyValue(vm => vm.ProjectSiteUserInvite.SiteIds)
                .Subscribe(_ =>
                {
                    UpdateSitesField();
                });

            // CanEdit is recomputed when the role or IsSiteManager changes (the owner's role, Owner,
            // is the default, so it does not change). It is true for Admins and for site managers
            // of any role.
            this.WhenAnyValue(vm => vm.CurrentProjectSiteRole, vm => vm.IsSiteManager, (role, isSiteManager) => role)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(role => { this.CanEdit = (role == ProjectSiteRoleType.Admin || this.IsSiteManager); });
        }

        /// <summary>
        /// An early false return leaves earlier steps applied. For example, IsSiteManager and the
        /// role stay set when the invite is missing. The finally block clears IsLoading on every
        /// exit, including exceptions, which still propagate.
        /// </summary>
        protected async Task<bool> LoadAsync(CancellationToken cancellationToken)
        {

            try
            {
                this.IsLoading = true;

                this.IsSiteManager = await ValroNixRepository.Current.LoadIsSiteManagerAsync(ProjectId, cancellationToken);

                var projectSiteRole = await ValroNixRepository.Current.LoadProjectSiteRoleAsync(this.ProjectId, this.SiteId, cancellationToken);

                // A null role ends the load before the invite is requested.
                if (projectSiteRole == null)
                {
                    return false;
                }
                else
                {
                    this.CurrentProjectSiteRole = projectSiteRole.Value;
                }


                var invite = await ValroNixRepository.Current.LoadProjectSiteUserInviteAsync(this.ProjectId, this.AccountId, cancellationToken);

                if (invite == null)
                {
                    return false;
                }

                // The invite is applied before the project is fetched, so a later failure leaves
                // the new invite in place.
                this.ProjectSiteUserInvite.Remap(invite);

                var project = await ValroNixRepository.Current.LoadProject(this.ProjectId, cancellationToken);

                if(project == null)
                {
                    return false;
                }

                this.Project.Remap(project);

                var sites = await ValroNixRepository.Current.LoadAllSitesAsync(this.ProjectId, cancellationToken);

                if (sites == null)
                {
                    return false;
                }

                // Suppressing notifications makes observers see a single reset rather than one
                // change for each cleared or added site.
                using (Sites.SuppressChangeNotifications())
                {
                    this.Sites.Clear();
                    this.Sites.AddRange(sites);
                }

                // Called explicitly because refilling Sites does not trigger the SiteIds
                // subscription, and names can only be matched once the sites are loaded.
                this.UpdateSitesField();

                // With a blank invite name the title stays "Project Site User".
                if(this.ProjectSiteUserInvite != null && !string.IsNullOrWhiteSpace(ProjectSiteUserInvite.Name))
                {
                    SetTitle(this.ProjectSiteUserInvite.Name);
                }

                return true;
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Example: Sites A(1), B(2), C(3) and SiteIds {3, 1} give "A, C". If the invite has no
        /// Sites, SiteInformation keeps its previous value.
        /// </summary>
        private void UpdateSitesField()
        {
            this.SitesField = string.Join(", ", this.Sites.Where(x => this.ProjectSiteUserInvite.SiteIds.Contains(x.SiteId)).Select(x => x.Name));

            if (this.ProjectSiteUserInvite != null && this.ProjectSiteUserInvite.Sites != null && this.ProjectSiteUserInvite.Sites.Any())
            {
                var builder = new StringBuilder();

                foreach (var siteInvite in this.ProjectSiteUserInvite.Sites)
                {

                    builder.AppendLine(siteInvite.SiteName);

                    // Each invited site must be present in Sites, since First throws when no site
                    // matches.
                    var site = this.Sites.First(o => o.SiteId == siteInvite.SiteId);

                    if (site.IsRetail)
                    {
                        // A flat rate is shown only for a RiTech invite whose site has a positive
                        // RetailRiTechFlatRate. Example: rate 50 gives "Flat Rate $50", while null
                        // or 0 falls through to the commission line.
                        if (ProjectSiteUserInvite.ProjectSiteRole == ProjectSiteRoleType.RiTech && site.RetailRiTechFlatRate != null && site.RetailRiTechFlatRate > 0)
                        {
                            builder.AppendLine($"    Flat Rate ${site.RetailRiTechFlatRate}");
                        }
                        else
                        {
                            builder.AppendLine($"    Commission % {siteInvite.Commission}");
                        }
                    }
                    else
                    {
                        // Non-retail sites get one line per vehicle type, and each flag chooses
                        // percent or flat wording. Example: IsTechRateCarPercent true with
                        // TechRateCar 15 gives "Car Commission % 15".
                        builder.AppendLine(siteInvite.IsTechRateCarPercent ? $"    Car Commission % {siteInvite.TechRateCar}" : $"    Car Flat Rate ${siteInvite.TechRateCar}");
                        builder.AppendLine(siteInvite.IsTechRateSuvPercent ? $"    SUV Commission % {siteInvite.TechRateSuv}" : $"    SUV Flat Rate ${siteInvite.TechRateSuv}");
                        builder.AppendLine(siteInvite.IsTechRateVanPercent ? $"    Van Commission % {siteInvite.TechRateVan}" : $"    Van Flat Rate ${siteInvite.TechRateVan}");
                        builder.AppendLine(siteInvite.IsTechRateTruckPercent ? $"    Truck Commission % {siteInvite.TechRateTruck}" : $"    Truck Flat Rate ${siteInvite.TechRateTruck}");
                    }
                }

                this.SiteInformation = builder.ToString();
            }
        }
    }
}
