using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;
using ValroNix.Models;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    /// <summary>
    /// Answers a project invite: LoadCommand reloads it from the pending invites, the user accepts
    /// or rejects it and may write a reply, and SaveCommand sends the answer for its sites and
    /// navigates back. An invite not answered yet shows as Created, so neither answer is picked.
    /// </summary>
    public class EditProjectInvite : ViewModelBase<EditProjectInvite>
    {
        private ProjectInvite _projectInvite;
        public ProjectInvite ProjectInvite
        {
            get { return _projectInvite; }
            private set { this.RaiseAndSetIfChanged(ref _projectInvite, value); }
        }

        public override string Title => Values.Strings.ProjectInviteList_Title;

        public override AbstractValidator<EditProjectInvite> Validator => null;

        public ReactiveCommand<bool> LoadCommand { get; private set; }

        /// <summary>
        /// False when the invite is neither accepted nor rejected, or when the service did not take
        /// the answer.
        /// </summary>
        public ReactiveCommand<bool> SaveCommand { get; private set; }

        public ReactiveCommand<Unit> NavigateBackCommand { get; private set; }

        public EditProjectInvite(ProjectInvite projectInvite)
        {
            ProjectInvite = projectInvite;
        }

        protected override void RegisterObservables()
        {
            LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync());

            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ => await SaveAsync());

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(Unit.Default));
        }

        /// <summary>
        /// Returns false, keeping the invite it has, when the invite is no longer pending or the
        /// invites cannot be loaded.
        /// </summary>
        async Task<bool> LoadAsync()
        {
            try
            {
                IsLoading = true;

                var projectInvites = await ValroNixRepository.Current.LoadProjectInvitesAsync(CancellationToken);
                var projectInvite = projectInvites?.FirstOrDefault(x => x.ProjectId == ProjectInvite.ProjectId);
                if (projectInvite == null)
                    return false;

                if (projectInvite.InviteStatus == InviteStatusType.Pending)
                    projectInvite.InviteStatus = InviteStatusType.Created;

                ProjectInvite = projectInvite;

                return true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        async Task<bool> SaveAsync()
        {
            if (ProjectInvite.InviteStatus != InviteStatusType.Accepted && ProjectInvite.InviteStatus != InviteStatusType.Rejected)
                return false;

            try
            {
                IsLoading = true;

                var saved = await ValroNixRepository.Current.SaveProjectInviteAsync(ProjectInvite, CancellationToken);

                if (saved)
                    NavigateBackCommand.Execute(null);

                return saved;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
