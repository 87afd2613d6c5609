/*
 * A screen for setting a new password, entered twice. ManagePasswordValidator and IsLoading
 * together drive IsValid. SaveCommand submits both values to the repository and returns the
 * repository's boolean as the command result. A depth counter backs IsSaving, so overlapping saves
 * keep it true until each one has finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Linq;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Validators.Settings;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Settings
{
    public class ManagePassword : ViewModelBase<ManagePassword>
    {
        private readonly ManagePasswordValidator _validator = new ManagePasswordValidator();

        private string _password;
        private string _confirmPassword;
        /// <summary>
        /// Count of saves in progress, never below zero.
        /// </summary>
        private int _isSaving;

        public override string Title { get { return Strings.ResetPassword_Title; } }

        public override AbstractValidator<ManagePassword> Validator { get { return _validator; } }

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

        public bool IsSaving
        {
            get { return _isSaving > 0; }
            // Setting true adds one. Setting false subtracts one only while the count is above
            // zero. For example, two saves give 2, the first to finish leaves 1 and IsSaving stays
            // true, the second gives 0. Extra false sets at 0 leave it at 0.
            set { this.RaiseAndSetIfChanged(ref _isSaving, _isSaving + (value ? 1 : _isSaving > 0 ? -1 : 0)); }
        }

        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

        public ReactiveCommand<bool> SaveCommand { get; private set; }

        protected override void RegisterObservables()
        {
            SaveCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsSaving = true;
                    var cancellationTokenSource = new CancellationTokenSource();

                    // Both fields are sent so the server receives the confirmation too. The
                    // awaited result becomes the command's output; no navigation happens here.
                    return await ValroNixRepository.Current.NewPasswordAsync(new NewPassword(){Password = Password, ConfirmPassword = ConfirmPassword}, cancellationTokenSource.Token);
                }
                finally
                {
                    IsSaving = false;
                }
            });

            NavigateBackCommand = ReactiveCommand.CreateAsyncTask<bool>(async _ => await Task.FromResult(true));

            this.WhenAnyValue(c => c.Password, p => p.ConfirmPassword, l => l.IsLoading, (password, confirmPassword, isLoading) => !isLoading && _validator.Validate(this).IsValid).ToProperty(this, v => v.IsValid, out _isValid);
        }
    }
}
