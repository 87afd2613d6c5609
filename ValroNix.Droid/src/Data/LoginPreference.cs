/*
 * Stores the signed-in user's details as a Xamarin.Auth account under a fixed service name and
 * reads them back as a UserInfoModel. StoreUserInfo first clears every account for the service,
 * then saves the user name with the profile fields as properties. GetUserInfo prefers an account
 * with more than two properties and otherwise falls back to one with exactly two properties and a
 * user name, reading only user name, password and id; any read error is logged and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using ValroNix.Core.Data.Interfaces;
using ValroNix.Core.Data.Models.UserInfo;
using ValroNix.Core.Utilities;
using Xamarin.Auth;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(ValroNix.Droid.Data.LoginPreference))]

namespace ValroNix.Droid.Data
{
    public class LoginPreference : ILoginPreference
    {
        private const string AUTH_SERVICE = "rentarel.mobile.auth";

        private AccountStore _accountStore;
        /// <summary>
        /// Created lazily from the application context on first use and reused afterwards.
        /// </summary>
        public AccountStore AccountStore { get => _accountStore ?? ( _accountStore = AccountStore.Create(Application.Context)); }

        /// <summary>
        /// Queried anew on each access, so ClearUserInfo sees the store as it is after its deletes.
        /// </summary>
        public Account[] Accounts { get => AccountStore.FindAccountsForService(AUTH_SERVICE).ToArray(); }

        public void StoreUserInfo(UserInfoModel userInfo)
        {
            // A null user leaves the existing accounts untouched.
            if (userInfo == null)
                return;

            // Clearing first makes the new account the only one for this service.
            ClearUserInfo();

            var AccountProperties = new Dictionary<string, string>
            {
                {"firstname", userInfo.FirstName},
                {"lastname", userInfo.LastName},
                {"zipcode", userInfo.WorkZipCode},
                {"password", userInfo.Password},
                {"user_id", userInfo.UserId.ToString()},
                {"profession", ( userInfo.Profession ?? "").Trim()},
                {"specialty", ( userInfo.Specialty ?? "").Trim()},
                {"token_expiry", userInfo.TokenExpiry.ToLongDateString()}
            };

            // The user name is the account key and the rest are string properties; null Profession
            // and Specialty become empty, and token_expiry is saved as a long date string, so only
            // its date part is kept.
            var account = new Account(userInfo.UserName, AccountProperties);

            AccountStore.Save(account, AUTH_SERVICE);
        }

        public void ClearUserInfo()
        {
            if (Accounts.Any())
            {
                foreach (var acct in Accounts)
                {
                    AccountStore.Delete(acct, AUTH_SERVICE);
                }
            }

            // A second query confirms the deletes; if any account remains an
            // AuthenticationException is thrown, which also stops StoreUserInfo before it saves.
            if (Accounts.Any())
            {
                throw new AuthenticationException("Could not clear out AccountStore");
            }
        }

        public UserInfoModel GetUserInfo()
        {
            try
            {
                // Support the form method
                var brandNewStuff = Accounts.Where(acct => acct.Properties.Count > 2).Select(acct => new UserInfoModel
                {
                    UserName = acct.Username,
                    FirstName = acct.Properties["firstname"],
                    LastName = acct.Properties["lastname"],
                    WorkZipCode = acct.Properties["zipcode"],
                    Password = acct.Properties["password"],
                    UserId = Convert.ToInt32(acct.Properties["user_id"]),
                    Profession = acct.Properties["profession"],
                    Specialty = acct.Properties["specialty"],
                    TokenExpiry = Convert.ToDateTime(acct.Properties["token_expiry"])
                }).FirstOrDefault();

                // Null here when no account has more than two properties, which moves on to the
                // two-property form.
                if(brandNewStuff != null)
                {
                    return brandNewStuff;
                }

                // Support the mobile job method (make sure we dont use token accounts
                return Accounts.Where(acct => acct.Properties.Count == 2).Where(acct=>acct.Username !=null).Select(acct => new UserInfoModel
                {
                    UserName = acct.Username,
                    Password = acct.Properties["password"],
                    UserId = Convert.ToInt32(acct.Properties["user_id"]),
                }).FirstOrDefault();
            }
            catch (Exception e)
            {
                // A missing property key or an id or date that fails to parse ends here, and the
                // method returns null.
                ErrorLogger.ReportError(e, "ValroNix.Droid.Data.LoginPreference.cs", nameof(GetUserInfo), "Error getting user info");
            }

            return null;
        }
    }
}
