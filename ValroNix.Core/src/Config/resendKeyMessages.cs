/*
 * Texts shown while requesting a key by email and when the email is registered or unknown.
 */
namespace ValroNix.Core.Config
{
    public static class resendKeyMessages
    {
        public const string emailAlreadyRegistered = "Provided email address is already registered with a key.";
        public const string keySentMessage = "Key sent via email";
        public const string emailNotExist = "Entered email is not associated with any active account";
        public const string createNewAccountButton = "Create New Account";
    }
}
