/*
 * Loads a project and the accounts the repository returns for that project's radius, and lets the
 * user pick one to prefill the parent's invite contact fields. The parent AddEditProjectSiteUser
 * supplies the ProjectId for both loads and receives the selected user's details. LoadCommand
 * drives LoadAsync, which fills Project and AvailableUsers and then fires
 * ZoomToProjectLocationCommand, while choosing a user fires NavigateBackCommand. Those two
 * commands, like BackCommand, do no work here beyond completing with Unit for their observers.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using ValroNix.API.Client;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.Values;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.ProjectSiteUsers
{
    public class ViewUsersInRadius : EightBot.BigBang.ViewModel.ViewModelBase<ViewUsersInRadius>
    {
        private AddEditProjectSiteUser _parent;
        public AddEditProjectSiteUser Parent
        {
            get { return _parent; }
            set { this.RaiseAndSetIfChanged(ref _parent, value); }
        }

        /// <summary>
        /// A single instance is created in Initialize, and LoadAsync passes loaded data to Remap on
        /// this object rather than replacing it, so the reference bound to stays the same.
        /// </summary>
        public Project Project { get; private set; }

        public ReactiveList<Account> AvailableUsers { get; private set; }

        public override string Title { get { return Strings.ViewUsersInRadius_Title; } }

        public override AbstractValidator<ViewUsersInRadius> Validator
        {
            get { return null; }
        }

        public ReactiveCommand<bool> LoadCommand { get; private set; }

        public ReactiveCommand<System.Reactive.Unit> BackCommand { get; private set; }

        public ReactiveCommand<Account> UserSelectedCommand { get; private set; }

        public ReactiveCommand<System.Reactive.Unit> NavigateBackCommand { get; private set; }

        public ReactiveCommand<System.Reactive.Unit> ZoomToProjectLocationCommand { get; private set; }

        public ViewUsersInRadius(AddEditProjectSiteUser parent)
        {
            this.Parent = parent;
        }

        protected override void Initialize()
        {
            this.Project = new Project();
            this.AvailableUsers = new ReactiveList<Account>();
        }

        protected override void RegisterObservables()
        {
            // Each execution gets a token from a new CancellationTokenSource that is not kept, so
            // nothing here can cancel a running load.
            this.LoadCommand = ReactiveCommand.CreateAsyncTask(async _ => await LoadAsync(new CancellationTokenSource().Token));

            this.BackCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                // NavigateBackCommand is read at execution time, so assigning it below this lambda
                // works once RegisterObservables has finished.
                this.NavigateBackCommand.Execute(null);
                await Task.FromResult(System.Reactive.Unit.Default);
            });
            // The parameter is cast to Account, so a non-Account argument makes the command fail;
            // the command's result is the selected user.
            this.UserSelectedCommand = ReactiveCommand.CreateAsyncTask(async user => await Task.FromResult(UserSelected((Account) user)));
            this.NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(System.Reactive.Unit.Default));
            this.ZoomToProjectLocationCommand = ReactiveCommand.CreateAsyncTask(async _ => await Task.FromResult(System.Reactive.Unit.Default));
        }

        protected async Task<bool> LoadAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Set before any await so the flag covers the whole load. The finally block clears
                // it on success, on either early false return, and when a repository call throws.
                this.IsLoading = true;

                var project = await ValroNixRepository.Current.LoadProject(Parent.ProjectId, cancellationToken);
                // A missing project ends the load with false before accounts are fetched, leaving
                // AvailableUsers unchanged.
                if (project == null)
                {
                    return false;
                }
                Project.Remap(project);

                // Uses the parent's ProjectId, the same as the project load; a null result returns
                // false after Project has already been remapped.
                var users = await ValroNixRepository.Current.LoadAccountsWithinRadius(Parent.ProjectId, cancellationToken);
                if (users == null)
                {
                    return false;
                }

                // Change notifications are held while the list is cleared and refilled, so
                // observers see one reset when the block ends instead of one change per account.
                using (this.AvailableUsers.SuppressChangeNotifications())
                {
                    await Task.Run(() =>
                    {
                        this.AvailableUsers.Clear();
                        this.AvailableUsers.AddRange(users);
                    });
                }

                // Reached only when both loads succeeded, so the zoom signal follows a filled
                // Project and AvailableUsers.
                ZoomToProjectLocationCommand.Execute(null);
                return true;
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Copies the four contact fields into the parent's invite, overwriting what was there,
        /// then signals navigation back; the returned user becomes UserSelectedCommand's result.
        /// </summary>
        protected Account UserSelected(Account user)
        {
            Parent.ProjectSiteUserInvite.CellPhone = user.CellPhone;
            Parent.ProjectSiteUserInvite.Email = user.EmailAddress;
            Parent.ProjectSiteUserInvite.FirstName = user.FirstName;
            Parent.ProjectSiteUserInvite.LastName = user.LastName;

            NavigateBackCommand.Execute(null);
            return user;
        }
    }
}
