/*
 * User-facing error texts for lookups, limits, connectivity, form validation, account and key
 * handling, and saving. Several are format patterns: those with {0} or {1} must go through
 * string.Format before display. Without it the braces would show to the user.
 */
namespace ValroNix.Core.Config
{
    public static class ErrorMessages
    {
        public const string DrugInteractionsUnexpected = "An unexpected error occurred trying to lookup drug interactions.";
        public const string Unauthorized = "Your credentials are out of date.  Please log in again.";
        /// <summary>
        /// Formatting with AppSettings.CompareItemsLimit of 8 reads "a maximum of 8 drugs"; the
        /// next line fits CompareGroupsLimit the same way.
        /// </summary>
        public const string CompareItemsLimitReached = "You can compare a maximum of {0} drugs at one time.";
        public const string CompareGroupsLimitReached = "You can only save up to {0} comparison lists at a time.";
        /// <summary>
        /// {0} names the kind of item, e.g. "saved drugs" gives "There are no saved drugs
        /// available."
        /// </summary>
        public const string NoItemsAvailable = "There are no {0} available.";
        public const string ContentNotAvailable = "Content is not available.";
        public const string NoInternet = "This function is not available when the device is offline or has a very slow network connection. Please try again when you have a reliable internet connection.";
        /// <summary>
        /// Unlike NoInternet, this one names the blocked feature in quotes through {0}.
        /// </summary>
        public const string AvailableOnlineOnly = "\"{0}\" is only available when connected to internet. Please check your wifi or Cellular settings.";

        public const string CellularDisabledMessage = "You can turn on the cellular data for this app in Settings.";
        public const string UpdateNotAllowedOverCellular = "You have chosen not to allow updates over cellular. You can change this under Data Settings.";

        #region Login form validation
        /// <summary>
        /// Validation patterns take a field name: "Email" gives "Email is required." or "Email is
        /// not valid."
        /// </summary>
        public const string IsRequired = "{0} is required.";
        public const string IsInvalid = "{0} is not valid.";
        #endregion

        public const string InvalidEmail = "The email you entered is not in a valid format.";
        public const string IncorrectEmailPassword = "The combination you entered cannot be found. Please re-enter your email and password.";
        public const string EmailAlreadyRegistered = "Your email address is already associated with an account. If you have forgotten your password, you can request a temporary one on the login screen. You can also create a new account with an alternate email.";
        public const string EmailNotExist = "Your email address is not in our system. Please try again or create an account.";
        /// <summary>
        /// The {0} slot fits AppSettings.SavedDrugsLimit, giving "maximum of 50 drugs".
        /// </summary>
        public const string SavedDrugOverLimit = "You have reached the maximum of {0} drugs in My Saved Drugs. You can manage your saved drugs profile in Settings.";
        public const string SavedDrugAlreadyExist = "This drug is already in My Saved Drugs list.";

        /// <summary>
        /// Two slots for the fields that differ, e.g. "Password" and "Confirm Password".
        /// </summary>
        public const string DoNotMatch = "{0} and {1} do not match";

        #region Create Account Page
        public const string NetworkIdAlreadyRegistered = "Entered key is already associated with active account. Please login with email id and password on 'Sign In' screen";
        public const string NotRecognizedKey = "Entered key is not recognized, please verify and resubmit";
        #endregion

        #region Generics
        public const string InvalidKey = "Invalid Key";
        #endregion

        public const string SaveError = "Unable to Save Changes. Please try again";

    }
}
