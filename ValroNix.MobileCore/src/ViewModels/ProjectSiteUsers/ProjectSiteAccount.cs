/*
 * Holds one account's assignment to a project, and optionally to a site, as a bindable view model.
 * Every settable property raises a change notification through RaiseAndSetIfChanged only when the
 * value actually differs. The ids and the related Project, Site and Account objects are separate
 * fields that nothing here keeps in step, so a caller that sets ProjectId must also set Project if
 * the display text should follow. RegisterObservables derives DisplayProject and DisplaySite from
 * the Project and Site objects and builds SelectCommand. Until it runs, the helpers behind those
 * two properties and the command are null, so reading DisplayProject or DisplaySite before then
 * throws.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.Mappers;
using FluentValidation;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;
using EightBot.BigBang.ViewModel;
using ValroNix.API.Client;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    public class ProjectSiteAccount: EightBot.BigBang.ViewModel.ViewModelBase<ProjectSiteAccount>
    {
        #region Public Properties

        private int _id;
        public int Id
        {
            get { return _id; }
            set { this.RaiseAndSetIfChanged(ref _id, value); }
        }

        private int _projectId;
        public int ProjectId
        {
            get { return _projectId; }
            set { this.RaiseAndSetIfChanged(ref _projectId, value); }
        }

        private Project _project;
        public Project Project
        {
            get { return _project; }
            set { this.RaiseAndSetIfChanged(ref _project, value); }
        }

        /// <summary>
        /// Nullable, unlike ProjectId and AccountId, so a record may carry no site id; DisplaySite
        /// depends only on whether the Site object is set, not on this id.
        /// </summary>
        private int? _siteId;
        public int? SiteId
        {
            get { return _siteId; }
            set { this.RaiseAndSetIfChanged(ref _siteId, value); }
        }

        private Site _site;
        public Site Site
        {
            get { return _site; }
            set { this.RaiseAndSetIfChanged(ref _site, value); }
        }

        private int _accountId;
        public int AccountId
        {
            get { return _accountId; }
            set { this.RaiseAndSetIfChanged(ref _accountId, value); }
        }

        private Account _account;
        public Account Account
        {
            get { return _account; }
            set { this.RaiseAndSetIfChanged(ref _account, value); }
        }

        // ProjectSiteAccountRoles
        private ProjectSiteRoleType _projectSiteRole;
        public ProjectSiteRoleType ProjectSiteRole
        {
            get { return _projectSiteRole; }
            set { this.RaiseAndSetIfChanged(ref _projectSiteRole, value); }
        }

        // ProjectSiteAccountStaff
        private bool _isSiteManager;
        public bool IsSiteManager
        {
            get { return _isSiteManager; }
            set { this.RaiseAndSetIfChanged(ref _isSiteManager, value); }
        }

        private string _inviteNotes;
        public string InviteNotes
        {
            get { return _inviteNotes; }
            set { this.RaiseAndSetIfChanged(ref _inviteNotes, value); }
        }

        private string _responseNotes;
        public string ResponseNotes
        {
            get { return _responseNotes; }
            set { this.RaiseAndSetIfChanged(ref _responseNotes, value); }
        }

        // ProjectSiteAccountInvites
        private InviteStatusType _inviteStatus;
        public InviteStatusType InviteStatus
        {
            get { return _inviteStatus; }
            set { this.RaiseAndSetIfChanged(ref _inviteStatus, value); }
        }

        private string _inviterName;
        public string InviterName
        {
            get { return _inviterName; }
            set { this.RaiseAndSetIfChanged(ref _inviterName, value); }
        }

        private DateTimeOffset _dateSent;
        public DateTimeOffset DateSent
        {
            get { return _dateSent; }
            set { this.RaiseAndSetIfChanged(ref _dateSent, value); }
        }


        /// <summary>
        /// Read-only: its value is pushed by the helper built in RegisterObservables and is not
        /// computed on each get.
        /// </summary>
        public string DisplayProject
        {
            get { return _displayProject.Value; }
        }

        public string DisplaySite
        {
            get { return _displaySite.Value; }
        }


        public override string Title { get { return "Project Site Account"; } }

        /// <summary>
        /// No validation rules are supplied for this type.
        /// </summary>
        public override AbstractValidator<ProjectSiteAccount> Validator
        {
            get { return null; }
        }

        /// <summary>
        /// Emits the ProjectSiteAccount passed as the execute parameter, which need not be this
        /// instance.
        /// </summary>
        public ReactiveCommand<ProjectSiteAccount> SelectCommand { get; private set; }

        #endregion Public Properties

        public ProjectSiteAccount() { }

        #region Private Properties

        private ObservableAsPropertyHelper<string> _displayProject;

        private ObservableAsPropertyHelper<string> _displaySite;

        #endregion Private Properties

        #region Methods

        protected override void RegisterObservables()
        {
            // The parameter is cast, not checked: null passes through as null, and any object that
            // is not a ProjectSiteAccount makes the command fail with InvalidCastException.
            this.SelectCommand = ReactiveCommand.CreateAsyncTask(async projectSiteAccount => await Task.FromResult((ProjectSiteAccount) projectSiteAccount));

            // Only the Project reference is watched, so renaming the same Project object does not
            // refresh DisplayProject, while assigning a new Project does. Examples: null gives "",
            // a name of "   " gives "", and a name of "Alpha" gives "Alpha".
            this._displayProject = this.WhenAnyValue(vm => vm.Project, (Project project) =>
                {
                    return project != null && !string.IsNullOrWhiteSpace(project.Name) ? project.Name : string.Empty;
                })
            .ToProperty(this, vm => vm.DisplayProject, string.Empty);

            // Same rule as DisplayProject, keyed on the Site reference; the string.Empty passed to
            // ToProperty only covers the moment before WhenAnyValue delivers the current Site.
            this._displaySite = this.WhenAnyValue(vm => vm.Site, (Site site) =>
                {
                    return site != null && !string.IsNullOrWhiteSpace(site.Name) ? site.Name : string.Empty;
                })
            .ToProperty(this, vm => vm.DisplaySite, string.Empty);
        }

        #endregion Methods
    }
}
