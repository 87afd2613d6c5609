/*
 * Lets the wholesale section of a site save the shared SiteContainerViewModel, which holds the
 * site data. SaveCommand calls SaveAsync, which sets IsLoading around the container's save and
 * returns its result.
 */
using System;
using System.Threading.Tasks;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Sites
{
	public class SiteWholesaleViewModel : ViewModelBase<SiteWholesaleViewModel>
    {

        #region commands

        public ReactiveCommand<bool> SaveCommand { get; private set; }

        #endregion commands


        public SiteContainerViewModel ContainerViewModel { get; private set; }

        public SiteWholesaleViewModel(SiteContainerViewModel containerViewModel)
        {
            ContainerViewModel = containerViewModel;
        }

        public override string Title
        {
            get { throw new NotImplementedException(); }
        }

        public override AbstractValidator<SiteWholesaleViewModel> Validator
        {
            get { throw new NotImplementedException(); }
        }

        protected override void RegisterObservables()
        {
            // Unlike the retail view model, it reads ContainerViewModel only when the command
            // runs, so it is created in RegisterObservables.
            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await SaveAsync();
            });
        }

        protected async Task<bool> SaveAsync()
        {
            try
            {
                IsLoading = true;

                // IsLoading is reset in finally whether the container's save returns true, returns
                // false or throws.
                return await ContainerViewModel.SaveAsync(CancellationToken);
            }
            finally
            {
                IsLoading = false;
            }
        }

	}
}
