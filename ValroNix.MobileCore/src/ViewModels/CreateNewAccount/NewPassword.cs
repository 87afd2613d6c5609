/*
 * Collects a new password and its confirmation, derives IsValid from the password validator, and
 * sends the view model to the repository through UpdatePassword. StartTrialCommand and
 * CreateFullAccountCommand share that same path and return its boolean, so the two differ only in
 * which command a caller invokes. The back and password-set commands complete immediately with
 * true.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using EightBot.BigBang.ViewModel;
using FluentValidation;

using ReactiveUI;

using ValroNix.MobileCore.Validators.CreateNewAccount;
using ValroNix.MobileCore.Values;

namespace ValroNix.MobileCore.ViewModels.CreateNewAccount
{
    public class NewPassword : ViewModelBase<NewPassword>
    {
        #region Private

        private readonly NewPasswordValidator _validator = new NewPasswordValidator();

        private string _password;
        private string _confirmPassword;

        #endregion  

        public override string Title => Strings.NewPassword_Title;

        public override AbstractValidator<NewPassword> Validator => _validator;

        #region Properties

        public string Password
        {
            get { return _password; }
            set { this.RaiseAndSetIfChanged(ref _password, value); }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { this.RaiseAndSetIfChanged(ref _confirmPassword, value); }
        }

        #endregion Properties

        #region Commands

        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

        public ReactiveCommand<bool> StartTrialCommand { get; private set; }

        public ReactiveCommand<bool> CreateFullAccountCommand { get; private set; }

        public ReactiveCommand<bool> NavigateToPasswordSetCommand { get; private set; }

        #endregion

        protected override void RegisterObservables()
        {
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async _
                => await Task.FromResult(true));

            NavigateToPasswordSetCommand = ReactiveCommand.CreateAsyncTask(async _
                => await Task.FromResult(true));

            // Both this command and CreateFullAccountCommand await the same UpdatePassword call,
            // and neither checks IsValid itself.
            StartTrialCommand = ReactiveCommand.CreateAsyncTask(async obj => await UpdatePassword());

            CreateFullAccountCommand = ReactiveCommand.CreateAsyncTask(async obj => await UpdatePassword());

            // Only Password, ConfirmPassword and IsLoading drive re-evaluation. While loading, the
            // flag is false without calling the validator.
            _isValid = this.WhenAnyValue(
                  p => p.Password,
                  rp => rp.ConfirmPassword,
                  l => l.IsLoading,
                  (password, reEnterPassword, isLoading) => !isLoading && Validator.Validate(this).IsValid).ToProperty(this, v => v.IsValid);
        }

        /// <summary>
        /// Raises IsLoading for the repository call and lowers it in finally, so an exception from
        /// NewPasswordAsync still clears the loading state. Otherwise it returns the repository's
        /// bool unchanged.
        /// </summary>
        private async Task<bool> UpdatePassword()
        {
            try
            {
                IsLoading = true;

                var cts = new CancellationTokenSource();

                var res = await ValroNixRepository.Current.NewPasswordAsync(this, cts.Token);

                return res;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
