/*
 * Runs the sign-up command on accounts that differ from one valid account in one or two fields,
 * then compares the message it returns. Setting two bad fields in one account shows which rule set
 * is checked first. The spaces test reads the account back after a rejection to see what the
 * command changed.
 */
using System.Threading.Tasks;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using Xunit;

namespace ValroNix.Tests.Estimates.Validators
{
    /// <summary>
    /// Sign-up checks its rule sets in order (names and terms, e-mail, password) and stops at the
    /// first failing one with its first message, before anything is sent.
    /// </summary>
    public class CreateNewAccountValidatorTests
    {
        /// <summary>
        /// This account passes every rule set, so each test's own changes alone decide the outcome.
        /// </summary>
        static CreateNewAccount ValidAccount() => new CreateNewAccount
        {
            FirstName = "Jane",
            LastName = "Doe",
            TermsAndConditionsAccepted = true,
            EmailAddress = "jane@shop.example",
            ConfirmEmailAddress = "jane@shop.example",
            Password = "secret1",
            PasswordConfirm = "secret1"
        };

        /// <summary>
        /// The command's result pairs success with a message; the helper asserts failure and
        /// returns the message.
        /// </summary>
        static async Task<string> Rejection(CreateNewAccount account)
        {
            var result = await account.CreateAccountCommand.ExecuteAsyncTask();
            Assert.False(result.Item1);
            return result.Item2;
        }

        [Fact]
        public async Task MissingFirstNameIsReportedFirst()
        {
            var account = ValidAccount();
            // The e-mail is also bad, yet the name message wins, because names are checked before
            // the e-mail.
            account.FirstName = "";
            account.EmailAddress = "bad";

            Assert.Equal("Need first name", await Rejection(account));
        }

        [Fact]
        public async Task TermsMustBeAccepted()
        {
            var account = ValidAccount();
            account.TermsAndConditionsAccepted = false;

            Assert.Equal("Please accept terms and conditions", await Rejection(account));
        }

        [Theory]
        [InlineData("jane.shop.example", "jane.shop.example", "Invalid email address")]
        [InlineData("jane@shop.example", "john@shop.example", "Email addresses do not match")]
        public async Task EmailAddressesMustBeValidAndMatch(string email, string confirm, string message)
        {
            var account = ValidAccount();
            account.EmailAddress = email;
            account.ConfirmEmailAddress = confirm;

            Assert.Equal(message, await Rejection(account));
        }

        [Fact]
        public async Task SpacesAreRemovedFromTheEmailAddresses()
        {
            var account = ValidAccount();
            account.EmailAddress = "jane@shop .example";
            // The short password makes the command fail at the password step, which comes after
            // the e-mail step, so the e-mail is read back with its space removed.
            account.Password = "short";

            await Rejection(account);

            Assert.Equal("jane@shop.example", account.EmailAddress);
        }

        /// <summary>
        /// "short" has five characters, one below the six required.
        /// </summary>
        [Theory]
        [InlineData("short", "short", "Password need to be at least 6 characters")]
        [InlineData("secret1", "secret2", "Passwords do not match")]
        public async Task PasswordsMustBeLongEnoughAndMatch(string password, string confirm, string message)
        {
            var account = ValidAccount();
            account.Password = password;
            account.PasswordConfirm = confirm;

            Assert.Equal(message, await Rejection(account));
        }
    }
}
