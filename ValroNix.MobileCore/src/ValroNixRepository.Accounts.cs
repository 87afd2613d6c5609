/*
 * Account operations of the repository, each opening its own API client from BuildApiClientAsync
 * and disposing it through a using block on every return path. Inputs are mapped to API models,
 * either with AutoMapper's static Mapper or with dedicated mapper classes, and each method calls
 * one endpoint and reduces the response to a bool, tuple, view model or sequence. Create and
 * change password follow a fixed order: start the call, race it against Api.ApiDefaultTimeout, log
 * API exceptions, log in again with the new credentials, then persist them through
 * SaveLoginInformation. Read methods call Login and map its result on a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Akavache;
using ValroNix.API.Client;
using ValroNix.Models;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Maps.ModelToViewModel.Settings;
using ValroNix.MobileCore.Maps.ViewModelToModel.Settings;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using ValroNix.MobileCore.ViewModels.Settings;
using Profile = ValroNix.MobileCore.ViewModels.Settings.Profile;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        // Create New Account Scren

        #region Create New Account

        /// <summary>
        /// Creates a new account using the provided email address
        /// </summary>
        /// <returns>The new account async.</returns>
        /// <param name="createNewAccount">Create new account.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<Tuple<bool,string>> CreateNewAccountAsync (
            CreateNewAccount createNewAccount, 
            CancellationToken cancellationToken)
        {
            // The client is disposed on every exit, including the timeout and failure returns
            // below.
            using (var apiClient = await BuildApiClientAsync().ConfigureAwait (false)) {
                // Initialize ApiClient without any existing login credentials
                await apiClient.InitializeClientAsync ().ConfigureAwait (false);

                // The AddAccount task is started before the race so the request and the timeout
                // delay run at the same time.
                var addAccount = Mapper.Map<AccountAddModel> (createNewAccount);
                var addAccountTask = apiClient.AddAccount (addAccount, cancellationToken);

                // WhenAny returns whichever task finishes first. If the delay wins, the method
                // reports a timeout but the AddAccount task is not cancelled and keeps running. A
                // cancelled token ends Task.Delay early, so cancellation is also reported as
                // "Request timed out".
                if (await Task.WhenAny (addAccountTask, Task.Delay (Api.ApiDefaultTimeout, cancellationToken))
                    .ConfigureAwait (false) != addAccountTask) {
                    // Timeout
                    return new Tuple<bool,string>(false, "Request timed out");
                }

                // The task has already completed here, so this await only unwraps the response; a
                // faulted request rethrows its exception.
                var response = await addAccountTask.ConfigureAwait (false);
                await LogApiExceptionsAsync (response).ConfigureAwait (false);

                // The response's Result is read before the success check and is used as the
                // password for the login below; on failure it is never used.
                var password = response.Result;

                if (!response.Success) {
                    // A "Conflict" message is matched case-insensitively and replaced with a
                    // user-facing text; any other failure message is passed through unchanged.
                    return new Tuple<bool,string>(false, 
                        response.Message.Equals ("Conflict", StringComparison.OrdinalIgnoreCase) 
                        ? "Email address is already tied to an existing account"  
                        : response.Message
                    );
                }

                // If we didn't fail above then login with creds user provided
                await apiClient.InitializeClientAsync (addAccount.Email, password).ConfigureAwait (false);

                // The login uses the email and the password returned by AddAccount, and its Result
                // is what gets saved with the credentials.
                var loginResponse = await apiClient.Login (cancellationToken).ConfigureAwait (false);

                // The account was already created by this point, so a failure here returns false
                // while the account still exists server-side.
                if (!loginResponse.Success) {
                    return new Tuple<bool,string>(false, "Failed to login to new account");
                }

                // Save new login
                await SaveLoginInformation (
                    addAccount.Email, 
                    password, 
                    loginResponse.Result, 
                    true).ConfigureAwait (false);
                
                
                // An empty message together with true is how callers recognise success.
                return new Tuple<bool,string>(true, string.Empty);
            }
        }

        #endregion

        #region New Password

        /// <summary>
        /// Changes the password using the existing users credentials
        /// </summary>
        /// <returns>The password async.</returns>
        /// <param name="newPassword">New password.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<bool> NewPasswordAsync (
            NewPassword newPassword, 
            CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                // Build change password model
                var changePasswordModel = Mapper.Map<ChangePasswordModel> (newPassword);
                // The old password comes from the stored login information rather than from the
                // user's input, so it relies on credentials having been saved earlier.
                var loginInfo = await RetrieveLoginInformation ().ConfigureAwait (false);
                changePasswordModel.OldPassword = loginInfo.Password;

                // Same timeout race as account creation, except that a timeout here returns only
                // false, which callers cannot tell apart from a rejected change.
                var changePasswordTask = apiClient.ChangePassword (changePasswordModel, cancellationToken);

                if(await Task.WhenAny (changePasswordTask, 
                    Task.Delay (Api.ApiDefaultTimeout, cancellationToken)).ConfigureAwait (false) != changePasswordTask) {
                    // Timeout
                    return false;
                }

                var response = await changePasswordTask.ConfigureAwait (false);
                await LogApiExceptionsAsync (response).ConfigureAwait (false); 

                // On failure the stored credentials are left untouched, so they still hold the old
                // password.
                if (!response.Success) {
                    // Failure
                    return false;
                }

                // Initialize ApiClient with new password
                await apiClient.InitializeClientAsync ( 
                    loginInfo.UserName, 
                    newPassword.Password
                ).ConfigureAwait (false);

                // Logging in with the new password confirms it before anything is saved.
                var loginResponse = await apiClient.Login (cancellationToken).ConfigureAwait (false);

                if (!loginResponse.Success) {
                    // Failure
                    return false;
                }

                // Save the new password back into Akavache
                await SaveLoginInformation ( 
                    loginInfo.UserName, 
                    newPassword.Password, 
                    loginResponse.Result, 
                    false).ConfigureAwait (false);

                // True only after the change, the re-login and the save have all completed.
                return true;
            }
        }

        #endregion


        /// <summary>
        /// Changes the password using an email address provided through the ResetPassword screen
        /// </summary>
        /// <returns>The password async.</returns>
        /// <param name="resetPassword">Reset password.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<bool> ResetPasswordAsync ( 
            ResetPassword resetPassword, 
            CancellationToken cancellationToken)
        {
            // No credentials are set, because resetting does not require the user to be logged in.
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                // Initialize ApiClient without any login credentials
                await apiClient.InitializeClientAsync ().ConfigureAwait (false);

                // Mapped before the call because the mapped model's UserName is also what gets
                // saved below.
                var resetPasswordModel = Mapper.Map<ResetPasswordModel> (resetPassword);
                var resetPasswordTask = apiClient.ResetPassword (resetPasswordModel, cancellationToken);

                if(await Task.WhenAny (resetPasswordTask, 
                    Task.Delay (Api.ApiDefaultTimeout, cancellationToken)).ConfigureAwait (false) != resetPasswordTask) {
                    // Timeout
                    return false;
                }

                var response = await resetPasswordTask.ConfigureAwait (false);
                await LogApiExceptionsAsync (response).ConfigureAwait (false); 

                // Nothing is saved on failure, so stored login information changes only after a
                // successful reset.
                if (!response.Success) {
                    // Failure
                    return false;
                }

                // Save the original email address into Akavache
                await SaveLoginInformation (
                    resetPasswordModel.UserName, 
                    string.Empty, 
                    null, 
                    false).ConfigureAwait (false);
                
                // The saved entry holds the user name with an empty password and no login result.
                return true;
            }
        }

        #region Settings / User Profile

        /// <summary>
        /// Loads the profile async. email address known
        /// </summary>
        /// <returns>The profile async.</returns>
        public async Task<Profile> LoadProfileAsync ()
        {

            // Login is called without a cancellation token and without the timeout race used by
            // the create and reset flows.
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                var savedAccount = await apiClient.Login ().ConfigureAwait (false);
                // A dedicated AccountModelToProfile instance is used here instead of the static
                // AutoMapper Mapper.
                var mapper = new AccountModelToProfile ();

                // Returns null when the login fails or returns no account; otherwise the mapping
                // runs on a thread-pool task.
                return savedAccount.Success && savedAccount.Result != null 
                    ? await Task.Run (() => { return mapper.Map (savedAccount.Result); }).ConfigureAwait (false)
                    : null;
            }
        }

        /// <summary>
        /// Saves the profile async.
        /// </summary>
        /// <returns>The profile async.</returns>
        /// <param name="profile">Profile.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<bool> SaveProfileAsync (Profile profile, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                // The profile is converted with a ProfileToAccountUpdateModel instance on a
                // thread-pool task before the update call.
                var mapper = new ProfileToAccountUpdateModel ();
                var accountUpdateModel = await Task.Run(() => {
                    return mapper.Map (profile);
                }).ConfigureAwait (false);
                var response = await apiClient.UpdateAccount (accountUpdateModel, cancellationToken).ConfigureAwait (false);

                // A null response counts as failure, the same as an unsuccessful one.
                return response != null && response.Success;
            }
        }

        /// <summary>
        /// Saves the account rates async.
        /// </summary>
        /// <returns>The account rates async.</returns>
        /// <param name="account">Account.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<bool> SaveAccountRatesAsync (Account account, CancellationToken cancellationToken)
        {
            // Same update flow as SaveProfileAsync, but the account is mapped to an
            // AccountSettingsModel with the static Mapper.
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                var accountModel = await Task.Run (() => {
                    return Mapper.Map<AccountSettingsModel> (account);
                }).ConfigureAwait (false);
                // UpdateAccount receives the settings model; the profile and payment-info methods
                // pass their own model types to the same call.
                var response = await apiClient.UpdateAccount (accountModel, cancellationToken).ConfigureAwait (false);

                return response != null && response.Success;
            }
        }

        /// <summary>
        /// Saves the account payment info async.
        /// </summary>
        /// <returns>The account payment info async.</returns>
        /// <param name="account">Account.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<bool> SaveAccountPaymentInfoAsync (Account account, CancellationToken cancellationToken)
        {
            // Same as SaveAccountRatesAsync, except the account is mapped to an
            // AccountCreditCardModel.
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                var creditCardAccountModel = await Task.Run (() => {
                    return Mapper.Map<AccountCreditCardModel> (account);
                }).ConfigureAwait (false);
                var response = await apiClient.UpdateAccount (creditCardAccountModel, cancellationToken).ConfigureAwait (false);

                // A null or unsuccessful response returns false.
                return response != null && response.Success;
            }
        }

        #endregion

        #region Account

        /// <summary>
        /// Gets the user account
        /// </summary>
        /// <returns>The user account async.</returns>
        public async Task<Account> GetUserAccountAsync (CancellationToken cancellationToken = new CancellationToken())
        {
            // The default token never cancels, so by default this call waits as long as Login
            // takes.
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                // Login doubles as the way to fetch the current account; its Result holds the
                // account data.
                var account = await apiClient.Login (cancellationToken).ConfigureAwait (false);

                // Unlike LoadProfileAsync, this checks only the response and its Success flag, not
                // whether Result is null, before mapping.
                return account != null && account.Success
                    ? await Task.Run (() => {
                        return Mapper.Map<Account> (account.Result);
                    }).ConfigureAwait (false) 
                    : null;
            }
        }

        /// <summary>
        /// Inivtes the new user.
        /// </summary>
        /// <returns>The new user async.</returns>
        /// <param name="firstName">First name.</param>
        /// <param name="lastName">Last name.</param>
        /// <param name="emailAddress">Email address.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<bool> InviteNewUserAsync (
            string firstName, 
            string lastName, 
            string emailAddress, 
            CancellationToken cancellationToken)
        {
            // The invite model is built before the client is opened; all three values are passed
            // through as given.
            var inviteAccount = new AccountInviteModel {
                FirstName = firstName,
                LastName = lastName,
                Email = emailAddress
            };

            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                // The response must be non-null, successful and carry a result before the invite
                // is treated as sent.
                var response = await apiClient.AddAccountInvite (inviteAccount, cancellationToken)
                    .ConfigureAwait (false);

                // Any of the three failing conditions gives false.
                if (response == null || !response.Success || !response.HasResult ()) {
                    return false;
                }

                return true;
            }
        }

        #endregion

        /// <summary>
        /// Loads the accounts within radius.
        /// </summary>
        /// <returns>The accounts within radius.</returns>
        /// <param name="projectId">Project identifier.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<IEnumerable<Account>> LoadAccountsWithinRadius (int projectId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync ().ConfigureAwait (false)) {
                // The project id is passed straight to the endpoint; the radius itself is not set
                // anywhere in this method.
                var response = await apiClient.GetAccountsWithinRadius (projectId, cancellationToken).ConfigureAwait (false);

                // A null or unsuccessful response, or one without a result, yields an empty
                // sequence rather than null, so callers can enumerate without checking.
                if (response == null || !response.Success || !response.HasResult ()) {
                    return Enumerable.Empty<Account> ();
                }

                // The mapping from the API result to Account view models runs on a thread-pool
                // task.
                return await Task.Run (() => {
                    return Mapper.Map<IEnumerable<Account>> (response.Result);
                }).ConfigureAwait (false);
            }
        }
    }
}
