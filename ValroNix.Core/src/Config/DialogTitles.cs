/*
 * Titles for alert dialogs across login, account, sync, interaction and pill screens, some paired
 * with a short message to show under the title.
 */
namespace ValroNix.Core.Config
{
    public static class DialogTitles
    {
        public const string Error = "Error";
        public const string ServiceConnectError = "Error connecting to service";
        public const string NetworkError = "Network Error";
        public const string Synchronization = "Data Updates";
        public const string SectionSort = "Drag to Sort Sections";
        public const string LoginUnsuccessful = "Login Unsuccessful";
        public const string Login = "Login";
        public const string ResendKey = "Request Key";
        public const string InteractionChecker = "Interaction Checker";
        public const string PillIdentifier = "Pill Identifier";
        public const string CreateAccount = "Create Account";
        public const string PleaseCorrectTheseItems = "Please Correct These Items";

        public const string ResetPassword = "Reset Password";
        public const string ChangePassword = "Change Password";
        /// <summary>
        /// Title and message pairs: ChangePassword goes with this message, and ChangeEmail and
        /// UpdateAccount each have their own message below.
        /// </summary>
        public const string ChangePasswordMessage = "Please Correct Your Password";

        /// <summary>
        /// Same text as DrugSummaryLabels.ActionMenuItemSaveThisDrug, but kept as a separate
        /// constant.
        /// </summary>
        public const string SavedDrug = "Save this Drug";

        public const string ChangeEmail = "Change Email";
        public const string ChangeEmailMessage = "Please Correct Your New Email";

        public const string UpdateAccount = "Update Account";
        public const string UpdateAccountMessage = "Please Correct these Items";


        /// <summary>
        /// Format pattern with a quoted {0}: formatting it with AppSettings.ApplicationName gives
        /// Cellular Data is Turned Off for "mobileRENTAREL".
        /// </summary>
        public const string CellularDisabledTitle = "Cellular Data is Turned Off for \"{0}\"";
    }
}
