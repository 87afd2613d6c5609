/*
 * Holds the three email fields of the change-email form and trims each one as it is set.
 * LoadUserInfoAsync fills only the current address from the server and ignores failures.
 * ValidateModel returns the list of messages to show, which is empty when the input is acceptable.
 */
namespace ValroNix.Core.Areas.Account.ViewModels
{
    using Utilities;
    using System;
    using System.Collections.Generic;
    using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;
    using Data.Interfaces;
    using Data.Models.UserInfo;
    using Acr.UserDialogs;
    using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
    using Common.ViewModels;

    public class ChangeEmailViewModel : BaseViewModel
    {
        #region Constants
        public const string CurrentEmailLabel = "Current Email Address";

        public const string CurrentEmailLabelMessage = "Current email address";

        public const string NewEmailLabel = "New Email Address";

        public const string NewEmailLabelMessage = "New email address";

        public const string ConfirmEmailLabel = "Confirm Email Address";

        public const string ConfirmEmailLabelMessage = "Confirm email address";
        #endregion

        #region Constructors

        public ChangeEmailViewModel()
        {
            CurrentEmail = "";
            NewEmail = "";
            ConfirmEmail = "";
        }

        #endregion

        #region Properties

        private string _currentemail;
        public string CurrentEmail
        {
            get { return _currentemail; }
            set { SetProperty(ref _currentemail, value?.Trim()); }
        }

        private string _newemail;
        public string NewEmail
        {
            get { return _newemail; }
            set { SetProperty(ref _newemail, value?.Trim()); }
        }

        private string _confirmemail;
        public string ConfirmEmail
        {
            get { return _confirmemail; }
            set { SetProperty(ref _confirmemail, value?.Trim()); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The method returns void, so callers cannot await it; an exception leaves CurrentEmail
        /// unchanged.
        /// </summary>
        public async void LoadUserInfoAsync()
        {
            try
            {
                var info = await App.UserDataAccess.GetUserAccountInfo();
                CurrentEmail = info.Email;
            }
            catch
            {
            }
        }

        /// <summary>
        /// New and confirm addresses are compared with case-sensitive != after the setters trim
        /// them. Blank new and confirm values give two "required" messages but no mismatch. A new
        /// address with a blank confirmation gives both a "required" and a mismatch message.
        /// </summary>
        public List<string> ValidateModel()
        {
            List<string> messages = new List<string>();

            if (String.IsNullOrWhiteSpace(CurrentEmail))
            {
                messages.Add($"{CurrentEmailLabelMessage} is required.");
            } else if (!Validations.IsValidEmail(CurrentEmail))
            {
                messages.Add($"{CurrentEmailLabelMessage} is not valid.");
            }

            if (String.IsNullOrWhiteSpace(NewEmail))
            {
                messages.Add($"{NewEmailLabelMessage} is required.");
            } else if (!Validations.IsValidEmail(NewEmail))
            {
                messages.Add($"{NewEmailLabelMessage} is not valid.");
            }

            if (string.IsNullOrWhiteSpace(ConfirmEmail))
            {
                messages.Add($"{ConfirmEmailLabelMessage} is required.");
            }

            if(NewEmail != ConfirmEmail)
            {
                messages.Add($"{NewEmailLabel} and {ConfirmEmailLabel} do not match");
            }

            return messages;
        }
        #endregion
    }
}
