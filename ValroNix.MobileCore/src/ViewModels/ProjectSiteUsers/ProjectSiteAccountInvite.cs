/*
 * Collects the inputs for inviting an account to a project: a role, an optional commission, notes
 * and a set of sites, held in a bindable view model whose setters notify only on real change.
 * Initialize creates a blank Project and empty site lists, so those members are non-null once it
 * has run. RegisterObservables adds SelectCommand, which hands back this same instance. Nothing
 * here derives or validates values: the ids and the Account and Project objects are independent
 * fields that the caller fills and keeps consistent.
 */
using System;
using System.Threading.Tasks;
using FluentValidation;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    public class ProjectSiteAccountInvite: EightBot.BigBang.ViewModel.ViewModelBase<ProjectSiteAccountInvite>
    {
        #region Public Properties

        // ProjectSiteAccountInvites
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

        private ProjectSiteRoleType _projectSiteRole;
        public ProjectSiteRoleType ProjectSiteRole
        {
            get { return _projectSiteRole; }
            set { this.RaiseAndSetIfChanged(ref _projectSiteRole, value); }
        }

        /// <summary>
        /// Nullable, so an unset commission stays distinct from an explicit 0.
        /// </summary>
        private double? _commission;
        public double? Commission
        {
            get { return _commission; }
            set { this.RaiseAndSetIfChanged(ref _commission, value); }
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

        // Selections made in the view

        public ReactiveList<int> SiteIds { get; private set; }

        /// <summary>
        /// SiteIds and Sites are two independent lists, and no code links them, so adding a Site
        /// does not add its id. Their setters are private, so only Initialize creates them.
        /// </summary>
        public ReactiveList<Site> Sites { get; private set; }

        public override string Title { get { return "Project Site Account Invite"; } }

        public override AbstractValidator<ProjectSiteAccountInvite> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<ProjectSiteAccountInvite> SelectCommand { get; private set; }

        #endregion Public Properties

        public ProjectSiteAccountInvite() { }

        protected override void Initialize()
        {
            // Assigns the field directly, so no change notification is raised for this first
            // Project; later assignments through the property do notify.
            this._project = new Project();
            this.SiteIds = new ReactiveList<int>();
            this.Sites = new ReactiveList<Site>();
        }

        #region Methods

        protected override void RegisterObservables()
        {
            // Ignores the execute parameter and always yields this instance, unlike
            // ProjectSiteAccount.SelectCommand, which returns whatever it is given.
            this.SelectCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));
        }

        #endregion Methods
    }
}
