using System;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Validators.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.Models;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    /// <summary>
    /// A pending invite to a project: one entry per invited project, with the ids of the
    /// underlying project and site invites and the sites they name.
    /// </summary>
    public class ProjectInvite : ViewModelBase<ProjectInvite>
    {
        readonly ProjectInviteValidator _validator = new ProjectInviteValidator();

        private ReactiveList<int> _ids;
        public ReactiveList<int> Ids
        {
            get { return _ids; }
            set { this.RaiseAndSetIfChanged(ref _ids, value); }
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

        private ReactiveList<int> _siteIds;
        public ReactiveList<int> SiteIds
        {
            get { return _siteIds; }
            set { this.RaiseAndSetIfChanged(ref _siteIds, value); }
        }

        private ReactiveList<Site> _sites;
        public ReactiveList<Site> Sites
        {
            get { return _sites; }
            set { this.RaiseAndSetIfChanged(ref _sites, value); }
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

        private ProjectSiteRoleType _projectSiteRole;
        public ProjectSiteRoleType ProjectSiteRole
        {
            get { return _projectSiteRole; }
            set { this.RaiseAndSetIfChanged(ref _projectSiteRole, value); }
        }

        private InviteStatusType _inviteStatus;
        public InviteStatusType InviteStatus
        {
            get { return _inviteStatus; }
            set { this.RaiseAndSetIfChanged(ref _inviteStatus, value); }
        }

        private double? _commission;
        public double? Commission
        {
            get { return _commission; }
            set { this.RaiseAndSetIfChanged(ref _commission, value); }
        }

        private string _inviteMessage;
        public string InviteMessage
        {
            get { return _inviteMessage; }
            set { this.RaiseAndSetIfChanged(ref _inviteMessage, value); }
        }

        private string _responseMessage;
        public string ResponseMessage
        {
            get { return _responseMessage; }
            set { this.RaiseAndSetIfChanged(ref _responseMessage, value); }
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

        public override string Title => string.Empty;

        public override AbstractValidator<ProjectInvite> Validator => _validator;

        protected override void Initialize()
        {
            base.Initialize();

            Ids = new ReactiveList<int>();
            SiteIds = new ReactiveList<int>();
            Sites = new ReactiveList<Site>();
        }
    }
}
