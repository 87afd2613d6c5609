/*
 * Backs the account form used to edit an existing profile, create a user or re-register by network
 * ID. The constructor blocks while it loads the profession and specialty table. The profession and
 * specialty setters then consult that table: changing the profession clears a specialty that no
 * longer fits and recomputes the prompt texts. LoadUserInfoAsync fills the fields from a locally
 * stored record or from the server. ValidateModel checks the fields before submission. The three
 * save methods copy the fields into request models, show a loading dialog during the call and
 * return the service's response string, or an empty string on any exception.
 */
namespace ValroNix.Core.Areas.Account.ViewModels
{
    using Acr.UserDialogs;
    using Data.Interfaces;
    using Data.Models.UserInfo;
    using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
    using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Utilities;
    using ValroNix.Api.ServiceContract.Portable.Admin.Info;
    using Xamarin.Forms;
    using Common.ViewModels;

    public class AccountInformationViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Display names that ValidateModel places inside its validation messages.
        /// </summary>
        public const string FirstNameLabel = "First Name";

        public const string LastNameLabel = "Last Name";

        public const string ProfessionLabel = "Profession";

        public const string SpecialtyLabel = "Specialty";

        public const string WorkZipCodeLabel = "Work Zip Code";

        public const string EmailLabel = "Email Address";

        public const string PasswordLabel = "Password";

        public const string ConfirmPasswordLabel = "Confirm Password";

        /// <summary>
        /// Field label names that ValidateModel returns in its second list for each failing check.
        /// </summary>
        public const string FirstNameFieldLabel = "fnameLabel";

        public const string LastNameFieldLabel = "lnameLabel";

        public const string ProfessionFieldLabel = "professionLabel";

        public const string SpecialtyFieldLabel = "specialtyLabel";

        public const string WorkZipCodeFieldLabel = "zipLabel";

        public const string EmailFieldLabel = "emailLabel";

        public const string PasswordFieldLabel = "passwordLabel";

        public const string ConfirmPasswordFieldLabel = "confirmPasswordLabel";

        #endregion

        #region Constructors

        public AccountInformationViewModel()
        {
            // Task.Run(...).Result blocks the constructor until the profession and specialty table
            // has been fetched.
            var professionSpecialtyInfo = Task.Run(() => App.AdminUserDataAccess.GetProfessionSpecialtyInfo()).Result;
            // A null result is replaced by an empty table, so the setters and lookups below always
            // have an object to call into.
            if (professionSpecialtyInfo == null)
            {
                professionSpecialtyInfo = new ProfessionSpecialtyInfo();
                professionSpecialtyInfo.tblLinkProfessionSpecialty = new List<LinkProfessionSpecialty>();
                professionSpecialtyInfo.tblProfession = new List<Profession>();
                professionSpecialtyInfo.tblSpecialty = new List<Specialty>();
            }
            // This must be assigned before the next line, because the chained assignment runs
            // setters that query ProfessionSpecialtyInfo.
            ProfessionSpecialtyInfo = professionSpecialtyInfo;
            // Chained assignment runs right to left, so SpecialtyDescription is set first and
            // Email last. SpecialtyDescription's setter already recomputes SpecialtyPrompt while
            // ProfessionCode is still null. Every field starts as an empty string rather than
            // null.
            Email = FirstName = LastName = WorkZipCode = NetworkId = ProfessionCode = SpecialtyCode = ProfessionDescription = SpecialtyDescription = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the other text fields, the password is stored exactly as typed, without trimming.
        /// </summary>
        private string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value?.Trim()); }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value?.Trim()); }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value?.Trim()); }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value?.Trim()); }
        }

        private string _workZipCode;
        public string WorkZipCode
        {
            get { return _workZipCode; }
            set { SetProperty(ref _workZipCode, value?.Trim()); }
        }

        private string _networkId;
        public string NetworkId
        {
            get { return _networkId; }
            set { SetProperty(ref _networkId, value?.Trim()); }
        }

        private string _professionCode;
        public string ProfessionCode
        {
            get { return _professionCode; }
            set {
                SetProperty(ref _professionCode, value?.Trim());
                // This check runs after the new code is stored, so it tests the new profession. A
                // specialty that is set but not valid for that profession is cleared, along with
                // its description.
                if (!String.IsNullOrWhiteSpace(SpecialtyCode) && !(ProfessionSpecialtyInfo.IsValidSpecialtyForProfession(_professionCode, SpecialtyCode))) {
                    SpecialtyCode = "";
                    SpecialtyDescription = "";
                }
                // The prompt is recomputed even when the specialty is unchanged, because the
                // fallback text depends on whether the new profession has specialties. For
                // example, switching to a profession without any while no specialty is chosen
                // gives "No specialties for profession".
                SpecialtyPrompt = SpecialtyDescription;
            }
        }

        private string _professionDescription;
        public string ProfessionDescription
        {
            get { return _professionDescription; }
            // Mirrors the description into ProfessionPrompt, which substitutes its own placeholder
            // when the description is blank.
            set { SetProperty(ref _professionDescription, value); ProfessionPrompt = _professionDescription; }
        }

        private string _professionPrompt;
        public string ProfessionPrompt
        {
            get { return _professionPrompt; }
            set {
                // A blank description shows the placeholder. SpecialtyPrompt compares against this
                // exact text to detect that no profession has been chosen.
                var prompt = string.IsNullOrWhiteSpace(value)? "Select Profession" : value;
                SetProperty(ref _professionPrompt, prompt);
            }
        }

        private string _specialtyCode;
        public string SpecialtyCode
        {
            get { return _specialtyCode; }
            set { SetProperty(ref _specialtyCode, value?.Trim()); }
        }

        private string _specialtyDescription;
        public string SpecialtyDescription
        {
            get { return _specialtyDescription; }
            set { SetProperty(ref _specialtyDescription, value); SpecialtyPrompt = _specialtyDescription; }
        }

        private string _specialtyPrompt;
        public string SpecialtyPrompt
        {
            get { return _specialtyPrompt; }
            set
            {
                var prompt = value;
                // A blank specialty falls back to "Select Specialty" when the profession has
                // specialties, or when none is chosen yet (empty code and the profession
                // placeholder still shown). Otherwise it falls back to "No specialties for
                // profession".
                if (String.IsNullOrWhiteSpace(prompt))
                {
                    if (ProfessionSpecialtyInfo.ProfessionHasSpecialties(ProfessionCode) || (String.IsNullOrEmpty(ProfessionCode) && ProfessionPrompt == "Select Profession"))
                    {
                        prompt = "Select Specialty";
                    } else
                    {
                        prompt = "No specialties for profession";
                    }
                }
                SetProperty(ref _specialtyPrompt, prompt);
            }
        }

        public ProfessionSpecialtyInfo ProfessionSpecialtyInfo { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The method returns void, so callers cannot await it; the fields fill in later through
        /// the setters' change notifications.
        /// </summary>
        public async void LoadUserInfoAsync()
        {
            UserInfoModel residualLocalInfo = DependencyService.Get<ILoginPreference>().GetUserInfo();
            if (residualLocalInfo != null && String.IsNullOrEmpty(residualLocalInfo.Profession))
            {
                Email = residualLocalInfo.UserName;
                FirstName = residualLocalInfo.FirstName;
                LastName = residualLocalInfo.LastName;
                WorkZipCode = residualLocalInfo.WorkZipCode;
                // Codes are set before descriptions because the description lookups take the
                // codes. Setting ProfessionCode first means its validity check runs against the
                // previous SpecialtyCode, which is overwritten on the next line.
                ProfessionCode = residualLocalInfo.Profession;
                SpecialtyCode = residualLocalInfo.Specialty;
                ProfessionDescription = ProfessionSpecialtyInfo.GetProfessionDescription(ProfessionCode);
                SpecialtyDescription = ProfessionSpecialtyInfo.GetSpecialtyDescription(ProfessionCode, SpecialtyCode);
                NetworkId = "";
            } else
            {
                try
                {
                    // An exception from the fetch or from any assignment is swallowed, leaving the
                    // fields set so far in place.
                    var info = await App.UserDataAccess.GetUserAccountInfo();
                    Email = info.Email;
                    FirstName = info.FirstName;
                    LastName = info.LastName;
                    WorkZipCode = info.WorkZipCode;
                    ProfessionCode = info.Profession;
                    SpecialtyCode = info.Specialty;
                    ProfessionDescription = ProfessionSpecialtyInfo.GetProfessionDescription(ProfessionCode);
                    SpecialtyDescription = ProfessionSpecialtyInfo.GetSpecialtyDescription(ProfessionCode, SpecialtyCode);
                    NetworkId = "";
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns two lists: element 0 holds user-facing messages and element 1 holds the field
        /// label names to flag. The lists are not index-aligned, because each password failure adds
        /// one message but two names. Both lists are empty when every check passes. The password
        /// rules apply only when doPasswordChecks is true.
        /// </summary>
        public List<List<string>> ValidateModel(bool doPasswordChecks = false)
        {
            var validations = new List<List<string>>();
            var messages = new List<string>();
            var entries = new List<string>();

            if (String.IsNullOrWhiteSpace(FirstName))
            {
                messages.Add($"{FirstNameLabel} is required.");
                entries.Add(FirstNameFieldLabel);
            }

            if (String.IsNullOrWhiteSpace(LastName))
            {
                messages.Add($"{LastNameLabel} is required.");
                entries.Add(LastNameFieldLabel);
            }

            if (String.IsNullOrWhiteSpace(ProfessionCode))
            {
                messages.Add($"{ProfessionLabel} is required.");
                entries.Add(ProfessionFieldLabel);
            }

            // Specialty is required only when the chosen profession has specialties to pick from.
            if (String.IsNullOrWhiteSpace(SpecialtyCode) && ProfessionSpecialtyInfo.ProfessionHasSpecialties(ProfessionCode))
            {
                messages.Add($"{SpecialtyLabel} is required.");
                entries.Add(SpecialtyFieldLabel);
            }

            // Zip and email each yield at most one message, since the format check runs only on a
            // non-blank value.
            if (String.IsNullOrWhiteSpace(WorkZipCode))
            {
                messages.Add($"{WorkZipCodeLabel} is required.");
                entries.Add(WorkZipCodeFieldLabel);
            } else if (!Validations.IsZipCode(WorkZipCode))
            {
                messages.Add($"{WorkZipCodeLabel} is not valid.");
                entries.Add(WorkZipCodeFieldLabel);
            }

            if (String.IsNullOrWhiteSpace(Email))
            {
                messages.Add($"{EmailLabel} is required.");
                entries.Add(EmailFieldLabel);
            } else if (!Validations.IsValidEmail(Email))
            {
                messages.Add("The email you entered is not in a valid format.");
                entries.Add(EmailFieldLabel);
            }

            if (doPasswordChecks)
            {
                // The password checks stop at the first failure: both present, then equal, then at
                // least 8 characters. For example, "abc1234" in both fields passes the first two
                // checks and fails on its length of 7.
                if (String.IsNullOrWhiteSpace(Password) || String.IsNullOrWhiteSpace(ConfirmPassword))
                {
                    messages.Add($"{PasswordLabel} is required.");
                    entries.Add(PasswordFieldLabel);
                    entries.Add(ConfirmPasswordFieldLabel);
                } else if (Password != ConfirmPassword)
                {
                    messages.Add("Password does not match.");
                    entries.Add(PasswordFieldLabel);
                    entries.Add(ConfirmPasswordFieldLabel);
                } else if (Password.Length < 8)
                {
                    messages.Add("Password has to have at least 8 characters or numbers.");
                    entries.Add(PasswordFieldLabel);
                    entries.Add(ConfirmPasswordFieldLabel);
                }
            }
            
            validations.Add(messages);
            validations.Add(entries);

            return validations;
        }

        public async Task<string> UpdateUserInfoAsync()
        {
            // The loading dialog is hidden in finally, so it closes on success or failure; any
            // exception yields an empty string.
            try
            {
                UserDialogs.Instance.ShowLoading("Saving changes...");
                // An empty specialty is sent as null rather than as an empty string; the other
                // fields are sent as held.
                RegisterBindingModel user = new RegisterBindingModel
                {
                    Email = this.Email,
                    FirstName = this.FirstName,
                    LastName = this.LastName,
                    Profession = this.ProfessionCode,
                    Specialty = (String.IsNullOrEmpty(this.SpecialtyCode))? null : this.SpecialtyCode,
                    WorkZipCode = this.WorkZipCode
                };
                string response = await App.UserDataAccess.UpdateUserAccountAsync(user);

                return response;
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Registers a new account with the entered password. Only when the response is exactly
        /// "OK" does it sign the new user in, using the email and ConfirmPassword. ConfirmPassword
        /// equals Password when ValidateModel has passed with password checks. A null response
        /// makes Equals throw, which the catch turns into an empty string.
        /// </summary>
        public async Task<string> CreateUserAsync()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Creating user...");
                AdminRegisterBindingModel user = new AdminRegisterBindingModel
                {
                    FirstName = this.FirstName,
                    LastName = this.LastName,
                    Email = this.Email,
                    Password = this.Password,
                    ConfirmPassword = this.ConfirmPassword,
                    Profession = this.ProfessionCode,
                    Specialty = this.SpecialtyCode,
                    WorkZipCode = this.WorkZipCode,
                    NetworkId = this.NetworkId,
                    NewPassword = "none"
                };

                var response = await App.AdminUserDataAccess.CreateUserAsync(user);
                await App.AdminClient.Authenticate("mobile.admin@service.example", "<admin-password>");

                if (response.Equals("OK"))
                {
                    await App.UserDataAccess.AuthenticateAsync(user.Email, user.ConfirmPassword);
                }

                return response;
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Follows CreateUserAsync step for step, but sends the model to the network ID
        /// re-registration call and leaves NewPassword unset. Specialty is passed as held, so an
        /// empty code is sent as empty rather than null.
        /// </summary>
        public async Task<string> NetworkIDReregisterAsync()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Creating user...");
                AdminRegisterBindingModel user = new AdminRegisterBindingModel
                {
                    FirstName = this.FirstName,
                    LastName = this.LastName,
                    Email = this.Email,
                    Password = this.Password,
                    ConfirmPassword = this.ConfirmPassword,
                    Profession = this.ProfessionCode,
                    Specialty = this.SpecialtyCode,
                    WorkZipCode = this.WorkZipCode,
                    NetworkId = this.NetworkId
                };

                var response = await App.AdminUserDataAccess.NetworkIdReregisterAsync(user);
                await App.AdminClient.Authenticate("mobile.admin@service.example", "<admin-password>");

                if (response.Equals("OK"))
                {
                    await App.UserDataAccess.AuthenticateAsync(user.Email, user.ConfirmPassword);
                }

                return response;
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion
    }
}
