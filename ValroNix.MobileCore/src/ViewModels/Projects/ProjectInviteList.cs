/*
 * Holds the project invites loaded from the repository and keeps InviteCount in step with the
 * list's count. LoadCommand runs LoadAsync, which fetches the invites, replaces the list contents
 * on the main thread and wires each invite's SelectCommand to NavigateToEditProjectInviteCommand.
 * That command only passes the chosen invite on as its result, for a subscriber to act on.
 * IsLoading stays set for the length of each load.
 */
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.MobileCore.Values;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels.Projects
{
    public class ProjectInviteList : ViewModelBase<ProjectInviteList>
    {
        private int _inviteCount;
        public int InviteCount
        {
            get { return _inviteCount; }
            set { this.RaiseAndSetIfChanged(ref _inviteCount, value); }
        }

        public ReactiveList<ProjectInvite> ProjectInvites { get; private set; }
        public override string Title => Strings.ProjectInviteList_Title;

        public override AbstractValidator<ProjectInviteList> Validator { get { return null; } }

        public ReactiveCommand<bool> LoadCommand { get; private set; }
        public ReactiveCommand<ProjectInvite> NavigateToEditProjectInviteCommand { get; private set; }
        
        public ProjectInviteList() : base()
        {

        }

        protected override void Initialize()
        {
            ProjectInvites = new ReactiveList<ProjectInvite>();
        }

        protected override void RegisterObservables()
        {
            // The command's result is LoadAsync's bool: false when the repository returned null,
            // and true once the list has been replaced.
            LoadCommand = ReactiveCommand.CreateAsyncTask(async (_) => await LoadAsync());

            // The parameter is cast to ProjectInvite and returned unchanged, so a parameter of any
            // other type throws InvalidCastException when the command executes.
            NavigateToEditProjectInviteCommand = ReactiveCommand.CreateAsyncTask(async (invite) => await Task.FromResult((ProjectInvite)invite));

            // WhenAnyObservable follows the ProjectInvites property, so InviteCount tracks
            // whichever list instance the property currently holds.
            this.WhenAnyObservable(x => x.ProjectInvites.CountChanged).Subscribe(count => { InviteCount = count; });
        }

        protected async Task<bool> LoadAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                IsLoading = true;

               var projectInvites = await ValroNixRepository.Current.LoadProjectInvitesAsync(cancellationToken);
                // On a null result the list keeps its previous contents, and the finally block
                // still clears IsLoading.
                if (projectInvites == null)
                {
                    return false;
                }

                using (ProjectInvites.SuppressChangeNotifications())
                {
                    // Clear and AddRange run on the main thread scheduler because views observe
                    // this list. Awaiting the observable keeps the suppression scope open until
                    // both calls have finished.
                    await Observable.Start(() =>
                    {
                        ProjectInvites.Clear();
                        ProjectInvites.AddRange(projectInvites);
                    }, RxApp.MainThreadScheduler);
                }

                // Picking an invite's row opens it through NavigateToEditProjectInviteCommand.
                foreach (var projectInvite in projectInvites)
                    projectInvite.SelectCommand.Subscribe(invite => NavigateToEditProjectInviteCommand.Execute(invite));

                 return true;
            }
            finally
            {
                // This also runs on the null return and when an exception is thrown, so a finished
                // load never leaves IsLoading set.
                IsLoading = false;
            }
        }
    }
}
