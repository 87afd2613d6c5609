/*
 * Edits the retail payment type of the site held by a shared SiteContainerViewModel and saves
 * through that container. Two subscriptions keep the picker index and the site's PaymentType enum
 * in step, with index equal to type minus 1 and type equal to index plus 1, so a PaymentType of 1
 * selects the first entry of PaymentOptions. Saving validates first and only then hands off to the
 * container. Commands and subscriptions are set up from the constructor, right after
 * ContainerViewModel is assigned, rather than in RegisterObservables.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive.Linq;
using EightBot.BigBang.Extensions;
using EightBot.BigBang.ViewModel;
using FluentValidation;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Sites.Validators;
using ReactiveUI;

namespace ValroNix.MobileCore.ViewModels.Sites
{
	public class SiteRetailViewModel : ViewModelBase<SiteRetailViewModel>
    {

        #region commands

        public ReactiveCommand<bool> SaveCommand { get; private set; }

        #endregion commands

        public SiteContainerViewModel ContainerViewModel { get; private set; }


        #region readonly list
        /// <summary>
        /// Positions in this list are the values PaymentTypeIndex takes.
        /// </summary>
        public readonly IList<string> PaymentOptions = new List<string>() { "Gross", "Net" };
        #endregion readonly list

        #region bindings

        private int _paymentTypeIndex;

        public int PaymentTypeIndex
        {
            get { return _paymentTypeIndex; }
            set { this.RaiseAndSetIfChanged(ref _paymentTypeIndex, value); }
        }

        #endregion bindings

        public SiteRetailViewModel(SiteContainerViewModel containerViewModel)
        {
            ContainerViewModel = containerViewModel;

            // Runs after ContainerViewModel is assigned, since both subscriptions read
            // ContainerViewModel.Site.
            CustomRegisterObservables();

        }

        public override string Title
        {
            get { throw new NotImplementedException(); }
        }

        private SiteRetailValidator _validator = new SiteRetailValidator();
        public override AbstractValidator<SiteRetailViewModel> Validator
        {
            get { return _validator; }
        }

        protected override void RegisterObservables()
        {
            
        }
        protected void CustomRegisterObservables()
        {
            SaveCommand = ReactiveCommand.CreateAsyncTask(async _ =>
            {
                return await SaveAsync();
            });

            // A change on either side sets the other once; the echo stops because
            // RaiseAndSetIfChanged ignores an index equal to the current one.
            this.WhenAnyValue(vm => vm.ContainerViewModel.Site.PaymentType)
                .Subscribe(type =>
                {
                    // For example, PaymentType 2 gives index 1, the second option.
                    PaymentTypeIndex = (int) type - 1;
                });

            this.WhenAnyValue(vm => vm.PaymentTypeIndex)
                .Subscribe(index =>
                {
                    // For example, index 0 writes PaymentType 1 back to the shared site.
                    ContainerViewModel.Site.PaymentType = (PaymentType)(index + 1);
                });

        }

        protected async Task<bool> SaveAsync()
        {
            // An invalid form shows an error and returns false, so the command completes without
            // saving.
            if (!Validator.Validate(this).IsValid)
            {
                await UserError.Throw("Please fill all required fields");
                return false;
            }

            try
            {
                IsLoading = true;

                // The result comes from the container's save, and IsLoading is cleared in finally
                // even if that save throws.
                return await ContainerViewModel.SaveAsync(CancellationToken);
            }
            finally
            {
                IsLoading = false;
            }
        }

	}
}
