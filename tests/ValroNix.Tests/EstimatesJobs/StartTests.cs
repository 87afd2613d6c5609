/*
 * Starts the estimates app with Start, or with SignedIn for the owner, and checks the screens
 * reached from its launcher by their text. The first two tests open a second phone with Start
 * inside the same test to see whether a sign-in survives a restart: a successful sign-in does, a
 * logout does not. Reset password is followed through Mails and TemporaryPassword, so the mailed
 * password is used to sign in. A new account's drawer is compared with the owner's full drawer.
 */
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>The estimates app from its launcher: sign-in, log-out, a new account, a reset password and the drawer.</summary>
    [Collection("Device")]
    public class StartTests : EstimatesPhone
    {
        [Fact]
        public void ANewPhoneShowsLogin_AStoredSignInGoesStraightToTheMainScreen()
        {
            using (var phone = Start())
            {
                Assert.StartsWith("[Login]", phone.Send("show"));
                Assert.Contains("[Estimates] (up)", SignIn(phone, Owner, OwnerPassword));
            }
            // A second Start finds the stored sign-in and opens straight on the estimate list.
            using (var phone = Start())
            {
                Assert.Contains("19 Ford F-150", phone.Send("show"));
            }
        }

        [Fact]
        public void SignInRefusesAnEmptyFieldAndAWrongPassword_LogoutReturnsToLogin()
        {
            using (var phone = Start())
            {
                var screen = phone.Run("type Login_username " + Owner);
                // Only the username is filled in, so the empty password shows its validation
                // message.
                Assert.Contains("#Login_password FloatLabeledEditText \"\" [Password] ! 'Login Information. Password' must not be empty.", screen);
                // Sign In is disabled while the password is empty.
                Assert.Contains("#Login_login Button \"Sign In\" (disabled)", screen);

                // A wrong password fails with a dialog rather than a field message. Answering OK
                // lets the right password be typed.
                Assert.Contains("dialog: Failed to Authenticate The login information is incorrect. [OK]", SignIn(phone, Owner, "demo4321"));
                Assert.Contains("[Estimates]", phone.Run("answer OK", "type Login_password " + OwnerPassword, "tap Sign In", "wait"));

                screen = Drawer(phone, "Logout");
                Assert.StartsWith("[Login]", screen);
                // Logout keeps the username but clears the password, as the next line checks.
                Assert.Contains("#Login_username FloatLabeledEditText \"" + Owner + "\"", screen);
                Assert.Contains("#Login_password FloatLabeledEditText \"\" [Password]\n", screen);
            }
            // After a logout, a new start no longer signs in by itself.
            using (var phone = Start())
            {
                Assert.StartsWith("[Login]", phone.Send("show"));
            }
        }

        [Fact]
        public void ResetPasswordMailsATemporaryOne_SigningInWithItShowsTheTemporaryPasswordAlert()
        {
            using (var phone = Start())
            {
                phone.Run("tap Forgot password?", "type EmailAddress " + Tech);
                // The temporary password comes from the mail sent while ResetPassword is tapped.
                var mails = Mails(() => Assert.Contains("toast: A new password has been sent to your email address.", phone.Run("tap ResetPassword")));

                var screen = SignIn(phone, Tech, TemporaryPassword(mails));
                Assert.Contains("dialog: Temporary Password You signed in with a temporary password. Please change it. [OK]", screen);
                Assert.Contains("[Estimates]", phone.Run("answer OK", "wait"));
            }
        }

        [Fact]
        public void CreateAccountFromLogin_SignsTheNewOwnerIn_WhoseFreePlanOffersOnlyEstimates()
        {
            using (var phone = Start())
            {
                phone.Run("tap Create account", "type firstName Pat", "type lastName Lee", "type companyName Lee Dent",
                    "type emailAddress pat@lee.example", "type confirmEmailAddress pat@lee.example", "type password secret123");
                // The confirmation differs by one character, so Create Account stays disabled.
                Assert.Contains("#create Button \"Create Account\" (disabled)", phone.Run("type passwordConfirm secret124"));
                // Accepting the terms and tapping create then fails with the mismatch dialog.
                Assert.Contains("dialog: Registration Failed Passwords do not match [OK]", phone.Run("tap acceptTermsAndConditions", "tap create", "wait"));

                // With the confirmation matched, the account is created and signed in, and menu
                // home opens the drawer read below.
                var screen = phone.Run("answer OK", "type passwordConfirm secret123", "tap create", "wait", "menu home");
                Assert.Contains("[Estimates]", screen);
                // The free plan's drawer has five rows, with no contacts, projects, accounting,
                // quotes, tech assignment or settings.
                Assert.Matches(@"left_drawer ListView \(5 rows\)\s+1\. Estimates\s+2\. Import PDF\s+3\. Feedback\s+4\. About\s+5\. Logout", screen);
            }
        }

        [Fact]
        public void TheOwnersDrawerOffersEveryEntry_EachOpensItsScreenWithTheServersData()
        {
            using (var phone = SignedIn())
            {
                // The owner's full drawer has eleven rows, in this order.
                Assert.Matches(@"left_drawer ListView \(11 rows\)\s+1\. Contacts\s+2\. Estimates\s+3\. Import PDF\s+4\. Projects\s+5\. Accounting\s+6\. Quotes\s+7\. Assign Tech\s+8\. Feedback\s+9\. Settings\s+10\. About\s+11\. Logout",
                    phone.Run("menu home"));
                // Closes the drawer that menu home opened.
                phone.Send("back");

                // Each entry is checked by one piece of seeded data its screen shows.
                Assert.Contains("Spring Hail Event | 2 Sites", Drawer(phone, "Projects"));
                Assert.Contains("3. Statements", Drawer(phone, "Accounting"));
                Assert.Contains("Sunrise Motors hail batch", Drawer(phone, "Quotes"));
                Assert.Contains("2. Sam Ortega", Drawer(phone, "Assign Tech"));
                Assert.Contains("4. Environment", Drawer(phone, "Settings"));
                Assert.Contains("#AppVersion TextView \"1.0.7.0 (7)\"", Drawer(phone, "About"));
                Assert.Contains("19 Ford F-150", Drawer(phone, "Estimates"));
            }
        }
    }
}
