/*
 * A form for inviting a new user by first name, last name and email, with the email typed twice
 * and an ownership agreement. The entered values are checked by AddNewUserValidator to produce
 * IsValid. SaveCommand sends the invitation through the repository and, on success, runs
 * NavigateBackCommand so the view can leave the screen. IsLoading stays true while the request
 * runs, which also forces IsValid to false. That keeps the form from being submitted twice.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using System.Reactive.Linq;
using FluentValidation;
using ReactiveUI;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.Validators.Settings;
using EightBot.BigBang.ViewModel;

namespace ValroNix.MobileCore.ViewModels.Settings
{
    public class AddNewUser : ViewModelBase<AddNewUser>
    {
        private readonly AddNewUserValidator _validator = new AddNewUserValidator();

        private string _firstName;
        private string _lastName;
        private string _newUserEmailAddress;
        private string _newUserEmailAddressConfirm;
        private bool _agreeToOwnership;

        public override string Title { get { return Strings.Settings_AddNewUser_Title; } }

        public override AbstractValidator<AddNewUser> Validator { get { return _validator; } }

        public string FirstName
        {
            get { return _firstName; }
            set { this.RaiseAndSetIfChanged(ref _firstName, value); }
        }

        public string LastName
        {
            get { return _lastName; }
            set { this.RaiseAndSetIfChanged(ref _lastName, value); }
        }

        public string NewUserEmailAddress
        {
            get { return _newUserEmailAddress; }
            // Both email fields are trimmed on set, so surrounding spaces never reach the
            // validator or the invite call. A null value stays null instead of throwing.
            set { this.RaiseAndSetIfChanged(ref _newUserEmailAddress, value == null ? null : value.Trim()); }
        }

        public string NewUserEmailAddressConfirm
        {
            get { return _newUserEmailAddressConfirm; }
            set { this.RaiseAndSetIfChanged(ref _newUserEmailAddressConfirm, value == null ? null : value.Trim()); }
        }

        public bool AgreeToOwnership
        {
            get { return _agreeToOwnership; }
            set { this.RaiseAndSetIfChanged(ref _agreeToOwnership, value); }
        }

        public ReactiveCommand<bool> NavigateBackCommand { get; private set; }

        public ReactiveCommand<bool> SaveCommand { get; private set; }

        protected override void RegisterObservables()
        {
            NavigateBackCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                return await Task.FromResult(true);
            });

            SaveCommand = ReactiveCommand.CreateAsyncTask(async obj =>
            {
                try
                {
                    IsLoading = true;

                    // Only the first email field is sent; the confirmation field matters only
                    // through the validator. The CancellationToken comes from the base view model.
                    var result = await ValroNixRepository.Current.InviteNewUserAsync(FirstName, LastName, NewUserEmailAddress, CancellationToken);

                    if (!result)
                    {
                        // A false result shows the common error through UserError and makes the
                        // command yield false without navigating.
                        UserError.Throw(Strings.Common_Error);
                        return false;
                    }

                    // NavigateBackCommand is read when the save runs, not when it is created, so
                    // it must already be assigned by then.
                    NavigateBackCommand.Execute(null);
                    return true;

                }
                finally
                {
                    IsLoading = false;
                }
            });

            // Validity is recomputed only when one of the two emails, the ownership flag or
            // IsLoading changes. The lambda ignores those values except isLoading and runs the
            // whole validator on this. Editing only a name does not retrigger it.
            this.WhenAnyValue(nuea => nuea.NewUserEmailAddress, nueac => nueac.NewUserEmailAddressConfirm, ato => ato.AgreeToOwnership, l => l.IsLoading, (nuea, nueac, ato, isLoading) => !isLoading && _validator.Validate(this).IsValid).ToProperty(this, v => v.IsValid, out _isValid);
        }
    }
}
