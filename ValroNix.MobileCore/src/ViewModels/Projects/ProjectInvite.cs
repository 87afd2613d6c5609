/*
 * Holds one project invite as bindable state, with every plain property raising change
 * notifications through RaiseAndSetIfChanged. Three read-only display strings are derived from
 * Project.Name, Sites and DateSent. Initialize gives the three lists empty values, and
 * RegisterObservables builds SelectCommand and the derived strings. EditProjectInvite reloads an
 * instance from the repository, turns Pending into Created, and saves it only once InviteStatus is
 * Accepted or Rejected.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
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
    /// underlying project and site invites and the sites they name. SelectCommand yields the invite
    /// itself when its row is picked.
    /// </summary>
    public class ProjectInvite : ViewModelBase<ProjectInvite>
    {
        /// <summary>
        /// One validator per invite, handed out by Validator; the rules themselves are in
        /// ProjectInviteValidator.
        /// </summary>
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

        /// <summary>
        /// SiteIds and Sites are set independently and nothing here keeps them in step;
        /// DisplaySites is built from Sites alone.
        /// </summary>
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

        /// <summary>
        /// EditProjectInvite changes Pending to Created when it loads an invite, and its SaveAsync
        /// returns false unless this is Accepted or Rejected.
        /// </summary>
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

        /// <summary>
        /// Each ObservableAsPropertyHelper field is assigned only in RegisterObservables through
        /// ToProperty's out parameter, so reading a Display property before then fails with a null
        /// reference.
        /// </summary>
        private ObservableAsPropertyHelper<string> _displayProject;
        public string DisplayProject => _displayProject.Value;

        /// <summary>
        /// When Sites is replaced, Switch drops the previous list's Changed subscription, so edits
        /// to the old list no longer reach the text. StartWith computes the text at once for the
        /// new list; an empty list gives an empty string without waiting for a change.
        /// </summary>
        private ObservableAsPropertyHelper<string> _displaySites;
        /// <summary>
        /// The invited sites' names, e.g. "North Lot, South Lot".
        /// </summary>
        public string DisplaySites => _displaySites.Value;

        /// <summary>
        /// Shown in local time as the current culture's short date: an invite sent at 23:30 UTC
        /// reads as the following day on a device two hours ahead of UTC.
        /// </summary>
        private ObservableAsPropertyHelper<string> _displayDateSent;
        public string DisplayDateSent => _displayDateSent.Value;

        public ReactiveCommand<ProjectInvite> SelectCommand { get; private set; }

        public override string Title => string.Empty;

        public override AbstractValidator<ProjectInvite> Validator => _validator;

        /// <summary>
        /// Base initialization runs first; afterwards the lists start empty rather than null, so an
        /// untouched invite shows no sites instead of taking the null branch.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            Ids = new ReactiveList<int>();
            SiteIds = new ReactiveList<int>();
            Sites = new ReactiveList<Site>();
        }

        protected override void RegisterObservables()
        {
            // Task.FromResult is already complete, so executing the command emits this instance
            // immediately.
            SelectCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));

            // DisplayProject follows Name through the Project property, so assigning a different
            // Project also updates the text.
            this.WhenAnyValue(x => x.Project.Name)
                .ToProperty(this, vm => vm.DisplayProject, out _displayProject);

            // Follows both a new Sites list and changes to it; sites the service did not describe
            // are left out.
            this.WhenAnyValue(x => x.Sites)
                .Select(sites => sites == null
                    ? Observable.Return(string.Empty)
                    : sites.Changed.StartWith(default(System.Collections.Specialized.NotifyCollectionChangedEventArgs))
                        .Select(_ => string.Join(", ", sites.Where(s => s != null).Select(s => s.Name))))
                .Switch()
                .ToProperty(this, vm => vm.DisplaySites, out _displaySites);

            // A new invite has no date yet (MinValue, which cannot be moved to local time).
            this.WhenAnyValue(x => x.DateSent)
                .Select(date => date == default(DateTimeOffset) ? string.Empty : date.ToLocalTime().ToString("d"))
                .ToProperty(this, vm => vm.DisplayDateSent, out _displayDateSent);
        }
    }
}
