/*
 * Drives the drug app's account screens through text commands and asserts on the screen or dialog
 * text that comes back. Each test starts its own phone from AccountPhone on a fresh data folder,
 * which Dispose deletes, so sign-ins, password changes and edits never carry into another test.
 * The Device collection keeps xUnit from running these tests in parallel. That matters because
 * some tests set DRUGAPI_TOKEN_LIFETIME and one redirects Console, and both are process-wide.
 * Tests that set the variable do it before Start and clear it in finally.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
using ValroNix.Api.ServiceContract.Portable.Clients;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;
using Xunit;

namespace ValroNix.Tests.DrugJobs.Account
{
    /// <summary>Sign-in, account creation, password and e-mail changes and log-out, run on the device as a user would.</summary>
    [Collection("Device")]
    public class AccountTests : AccountPhone
    {
        [Fact]
        public void SignIn_RefusesAWrongPasswordAndAnEmptyEmail()
        {
            using (var phone = Start())
            {
                // The seeded user signs in with demo1234 elsewhere, so demo4321 must bring up the
                // unsuccessful-login dialog.
                Assert.Contains("dialog: Login Unsuccessful The combination you entered cannot be found.", SignIn(phone, Demo, "demo4321"));
                // After the first dialog is closed, an empty email is submitted, and the screen
                // path shows the app is still on LoginView.
                Assert.Contains("(TrackingNavigationPage > LoginView)", Run(phone, "answer OK", "type email ", "tap Sign In"));
                // "show" reads the current screen again without acting on it; the format error for
                // the empty email must be the dialog on it.
                Assert.Contains("dialog: Login Unsuccessful The email you entered is not in a valid format.", phone.Send("show"));
            }
        }

        [Fact]
        public void ResetPassword_IssuesATemporaryPassword_WhichMustBeReplacedByAPermanentOne()
        {
            // The temporary password is read from what is written to Console, so Console is
            // pointed at a StringWriter while the reset is requested.
            var console = Console.Out;
            var mail = new StringWriter();
            Console.SetOut(mail);
            using (var phone = Start())
            {
                try
                {
                    Assert.Contains("dialog: Reset Password Temporary password sent via email", Run(phone, "tap Sign In", "tap Forgot Password?", "type email " + Demo, "tap Send"));
                }
                finally
                {
                    // Restored in finally, so a failed assertion cannot leave Console redirected
                    // for the other tests.
                    Console.SetOut(console);
                }
                // Takes the word after "temporary password is" in the captured output; if that
                // text is absent, the sign-in below cannot reach the change view and its assertion
                // fails.
                var temporary = Regex.Match(mail.ToString(), "temporary password is (\\w+)").Groups[1].Value;

                // Closes the dialog and backs out twice to the screen SignIn starts from, since
                // SignIn taps Sign In first.
                Run(phone, "answer OK", "back", "back");
                // A temporary password signs in to the forced ChangeTempPasswordView, not to the
                // main view.
                Assert.Contains("(TrackingNavigationPage > ChangeTempPasswordView)", SignIn(phone, Demo, temporary));
                // perm1234 against perm4321 shows that a mismatched confirmation is refused.
                Assert.Contains("do not match", Run(phone, "type newpassword perm1234", "type confirmedpassword perm4321", "tap Change Password"));
                // Only the confirmation is retyped; the new-password field still holds perm1234
                // from the step before.
                Assert.Contains("dialog: Change Password Password Changed", Run(phone, "answer OK", "type confirmedpassword perm1234", "tap Change Password"));
                // Logs out so that the next sign-in can prove the permanent password works.
                Run(phone, "answer OK", "tap Get Started", "menu settings", "tap Logout", "answer Yes");
                Assert.Contains("(MainView > TrackingNavigationPage > DrugSummaryLandingView)", SignIn(phone, Demo, "perm1234"));
            }
        }

        [Fact]
        public void CreateAccount_WithProfessionSpecialtyAndAgreement_SignsTheNewUserIn()
        {
            using (var phone = Start())
            {
                // CreateAccount's defaults give a valid zip and a confirmation that matches the
                // password, so the form is accepted.
                var form = CreateAccount(phone, "ann@clinic.example");
                // Tapping Create Account opens the agreement view first; the account is not
                // created yet.
                Assert.Contains("(TrackingNavigationPage > CreateAccountAgreementView)", form);
                // Both the terms-of-use and privacy switches are turned on before I Agree, and
                // then the account is created.
                Assert.Contains("dialog: Create Account Account Created", Run(phone, "tap termsofuseswitch", "tap privacypolicyswitch", "tap I Agree"));
                Assert.Contains("(GettingStartedTipsView", phone.Send("answer OK"));
                // The first profession and its second specialty picked by CreateAccount appear
                // here as Physician and Family Medicine.
                Assert.Contains("Profession | Physician", Run(phone, "tap Get Started", "menu settings", "tap Account Information"));
                Assert.Contains("Specialty | Family Medicine", phone.Send("show"));
            }
        }

        [Fact]
        public void CreateAccount_RefusesEmptyAndInvalidFields()
        {
            using (var phone = Start())
            {
                // An untouched form is submitted, and each missing required field is reported
                // together on the one screen.
                var empty = Run(phone, "tap Create an Account", "tap Create Account");
                Assert.Contains("First Name is required.", empty);
                Assert.Contains("Profession is required.", empty);
                Assert.Contains("Password is required.", empty);

                // Leaves the form and fills it in again with a four-digit zip, an email with no
                // dot in its domain, and a confirmation that differs in its last letter. The two
                // screens are joined, so the checks below search both.
                var invalid = Run(phone, "answer OK", "back") + CreateAccount(phone, "ann@clinic", "1234", "abcdefgi");
                Assert.Contains("Work Zip Code is not valid.", invalid);
                Assert.Contains("The email you entered is not in a valid format.", invalid);
                Assert.Contains("Password does not match.", invalid);
            }
        }

        [Fact]
        public void CreateAccount_WithATakenEmail_IsRefused()
        {
            // Tokens that live 1.5 s: the admin token taken before the form is filled in has lapsed at I Agree, and is renewed.
            Environment.SetEnvironmentVariable("DRUGAPI_TOKEN_LIFETIME", "00:00:01.5");
            try
            {
                using (var phone = Start())
                {
                    // Uses the seeded user's email, so the server must refuse the new account.
                    CreateAccount(phone, Demo);
                    // The wait comes before I Agree so that the 1.5 s lifetime has run out by
                    // then; the dialog expected is the taken-email error, not a token failure.
                    Assert.Contains("dialog: Error Your email address is already associated with an account.", Run(phone, "wait", "tap I Agree"));
                }
            }
            finally
            {
                // Cleared in finally so the short lifetime does not reach phones started by later
                // tests.
                Environment.SetEnvironmentVariable("DRUGAPI_TOKEN_LIFETIME", null);
            }
        }

        [Fact]
        public void AccountInformation_RefusesAnInvalidZip_AndSavesTheEdit()
        {
            using (var phone = Start())
            {
                // The seeded user's first name shows as "Demo" in the fname entry.
                Assert.Contains("#fname Entry \"Demo\"", OpenAccountInformation(phone));
                // The four-digit zip blocks Save, even though the first name was also changed.
                Assert.Contains("Work Zip Code is not valid.", Run(phone, "type fname Dora", "type zip 9876", "tap Save"));
                // Only the zip is fixed; the first name typed before is still in its field and is
                // saved with it.
                Assert.Contains("dialog: Update Account Account Information Updated", Run(phone, "answer OK", "type zip 98765", "tap Save"));
                // Backs out and reopens the form, so the values shown are read again and are not
                // left over on screen.
                var reopened = Run(phone, "answer OK", "back", "tap Account Information");
                Assert.Contains("#fname Entry \"Dora\"", reopened);
                Assert.Contains("#zip Entry \"98765\"", reopened);
            }
        }

        [Fact]
        public void ChangeEmail_RefusesAnInvalidOne_ThenLogsOut_AndTheNewOneSignsIn()
        {
            using (var phone = Start())
            {
                OpenAccountInformation(phone);
                // An address with no dot in its domain is refused, even though the two entries
                // match.
                Assert.Contains("New email address is not valid.", Run(phone, "tap Change Email", "type newemail dora@clinic", "type confirmemail dora@clinic", "tap Change Email"));
                Assert.Contains("Email Changed. Please login with the new email address.",
                    Run(phone, "answer OK", "type newemail dora@clinic.example", "type confirmemail dora@clinic.example", "tap Change Email"));
                // Closing the email-changed dialog ends the session and returns to LaunchView.
                Assert.Contains("(TrackingNavigationPage > LaunchView)", phone.Send("answer OK"));
                // The password is unchanged, so demo1234 signs in under the new email.
                Assert.Contains("(MainView > TrackingNavigationPage > DrugSummaryLandingView)", SignIn(phone, "dora@clinic.example", "demo1234"));
            }
        }

        [Fact]
        public void ChangePassword_RefusesAWrongCurrentPassword_AndChangesIt()
        {
            using (var phone = Start())
            {
                OpenAccountInformation(phone);
                // Fills in a wrong current password and two matching new ones without submitting
                // them.
                Run(phone, "tap Change Password", "type oldpassword demo4321", "type newpassword newpass99", "type confirmedpassword newpass99");
                // The tap is sent on its own so that its screen, the incorrect-password dialog, is
                // what gets checked.
                Assert.Contains("dialog: Please Correct Your Password Incorrect password.", phone.Send("tap Change Password"));
                // Only the current password is retyped; the new ones are kept from before.
                Assert.Contains("dialog: Change Password Password Changed", Run(phone, "answer OK", "type oldpassword demo1234", "tap Change Password"));
                // Two backs lead from the change-password form to Settings, where Logout is
                // confirmed.
                Run(phone, "answer OK", "back", "back", "tap Logout", "answer Yes");
                Assert.Contains("(MainView > TrackingNavigationPage > DrugSummaryLandingView)", SignIn(phone, Demo, "newpass99"));
            }
        }

        [Fact]
        public void Logout_AfterConfirming_ReturnsToLaunch_AndTheNextStartStaysThere()
        {
            using (var phone = Start())
            {
                SignIn(phone, Demo, "demo1234");
                // Answering No at the logout prompt leaves the user on SettingsView.
                Assert.Contains("(MainView > TrackingNavigationPage > SettingsView)", Run(phone, "tap Get Started", "menu settings", "tap Logout", "answer No"));
                Assert.Contains("(TrackingNavigationPage > LaunchView)", Run(phone, "tap Logout", "answer Yes"));
            }
            // The second phone starts on the same Data folder, so landing on LaunchView shows that
            // the logout was stored.
            using (var phone = Start())
            {
                Assert.Contains("(TrackingNavigationPage > LaunchView)", phone.Send("show"));
            }
        }

        /// <summary>
        /// With tokens that live a day the main view signs in again each time it appears; once the password has been
        /// reset elsewhere that sign-in is refused (invalid_grant) and the user is logged out.
        /// </summary>
        [Fact]
        public async Task MainView_WithATokenNearExpiry_LogsOutWhenTheStoredPasswordIsRefused()
        {
            // A one-day token lifetime makes the main view sign in again each time it appears,
            // using the stored password.
            Environment.SetEnvironmentVariable("DRUGAPI_TOKEN_LIFETIME", "1.00:00:00");
            try
            {
                using (var phone = Start())
                {
                    Assert.Contains("(GettingStartedTipsView", SignIn(phone, Demo, "demo1234"));

                    // An admin client is built on the API URL taken from VALRONIX_MOBILE_API_URL,
                    // and its credentials are refreshed before the reset call.
                    var admin = new MobileServiceClient(Environment.GetEnvironmentVariable("VALRONIX_MOBILE_API_URL"), "mobile.admin@api.example", "<admin-password>");
                    await admin.RefreshCredentials();
                    // Resets the seeded user's password on the server while the phone still holds
                    // the old one.
                    Assert.Equal("OK", await new AdminMethods(admin).ResetPassword(new AdminRegisterBindingModel { Email = Demo }));

                    // Tapping Get Started brings up the main view; its sign-in with the stored
                    // password is refused, so the app logs out to LaunchView.
                    Assert.Contains("(TrackingNavigationPage > LaunchView)", phone.Send("tap Get Started"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("DRUGAPI_TOKEN_LIFETIME", null);
            }
        }
    }
}
