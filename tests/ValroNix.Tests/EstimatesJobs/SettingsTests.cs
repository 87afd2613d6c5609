/*
 * Signs the owner in and walks the Settings list in order (profile, password, rates, environment),
 * plus the About and Feedback screens. Each change is checked by reopening its screen and reading
 * the text back. The first test's password change carries through: after the switch to BETA logs
 * the phone out, the owner signs in again with newpass1. The second test checks that an empty name
 * and a short or mismatched password are refused, either on reopening or by the disabled Set New
 * Password button.
 */
using System.IO;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>The settings (profile, password, rates, environment), About, and Feedback with a file from the phone.</summary>
    [Collection("Device")]
    public class SettingsTests : EstimatesPhone
    {
        [Fact]
        public void Settings_ProfilePasswordRatesAndEnvironment_About_AndFeedbackWithAFileFromThePhone()
        {
            using (var phone = SignedIn())
            {
                var screen = Drawer(phone, "Settings");
                // Later steps pick Settings rows by number, so their order is fixed here first.
                Assert.Matches(@"1\. My Profile\s+2\. Password Management\s+3\. Rates\s+4\. Environment", screen);

                screen = phone.Run("pick SettingsListView 1");
                Assert.Contains("#first_name FloatLabeledEditText \"Jordan\"", screen);
                // Reopening the profile after Save is what shows that the new company and city
                // were kept.
                screen = phone.Run("type company_name Reyes Dent Co.", "type city Chatham", "menu Save", "pick SettingsListView 1");
                Assert.Contains("#company_name FloatLabeledEditText \"Reyes Dent Co.\"", screen);
                Assert.Contains("#city FloatLabeledEditText \"Chatham\"", screen);

                // This password is reused at the sign-in after the environment switch.
                screen = phone.Run("back", "pick SettingsListView 2", "type Password newpass1", "type ConfirmPassword newpass1", "tap Set New Password");
                Assert.Contains("toast: Saved successfully.", screen);

                screen = phone.Run("pick SettingsListView 3");
                Assert.Contains("#rate_labor_Input FloatLabeledEditText \"65\"", screen);
                // Only the labor rate is typed here; the match below checks that the other fields
                // survived the same save.
                screen = phone.Run("type rate_labor_Input 72", "menu Save", "pick SettingsListView 3");
                Assert.Contains("#rate_labor_Input FloatLabeledEditText \"72\"", screen);
                // The tax rates show as percentages and the invoice settings as stored, so the save kept them.
                Assert.Matches("(?s)rate_tax_Input FloatLabeledEditText \"8.25\".*rate_labor_tax_Input FloatLabeledEditText \"8.25\".*daysUntilLateInvoice FloatLabeledEditText \"30\""
                    + ".*quoteStartingNumber FloatLabeledEditText \"500\".*invoiceStartingNumber FloatLabeledEditText \"1000\"", screen);

                phone.Run("back");
                Assert.Contains("#AppVersion TextView \"1.0.7.0 (7)\"", Drawer(phone, "About"));

                // Writes a small file named as a JPEG into the phone's Documents folder under
                // Data, for the file chooser to return.
                File.WriteAllBytes(Path.Combine(Data, "Documents", "hail.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                screen = Drawer(phone, "Feedback");
                Assert.Contains("#web_view WebView \"https://feedback.example\"", screen);
                // Tapping the web view sends a content chooser intent for images.
                Assert.Contains("sent: CHOOSER INTENT=GET_CONTENT image/* TITLE=File Chooser", phone.Run("tap web_view"));
                screen = phone.Run("choose Documents/hail.jpg");
                // The chosen file reaches the web view as a file URI built from its path under
                // Data.
                Assert.Contains("#web_view WebView \"https://feedback.example\" file: file://" + Path.Combine(Data, "Documents", "hail.jpg"), screen);

                screen = phone.Run("menu home", "tap Settings", "pick SettingsListView 4");
                Assert.Contains("#EnvironmentNameTextView TextView \"LIVE\"", screen);
                // Switching environment asks for confirmation first, because it logs the user out.
                Assert.Contains("dialog: Are you sure? You'll be logged out and redirected to the login page. [OK] [Cancel]", phone.Run("tap Switch to BETA"));
                screen = phone.Run("answer OK");
                Assert.StartsWith("[Login]", screen);
                // The login screen's version line names the environment now in use.
                Assert.Contains("#Login_version TextView \"Version 1.0.7.0 (7) - BETA\"", screen);

                // The password set earlier still signs in after the switch.
                Assert.Contains("[Estimates]", SignIn(phone, Owner, "newpass1"));
                screen = Drawer(phone, "Settings");
                screen = phone.Run("pick SettingsListView 4");
                Assert.Contains("#EnvironmentNameTextView TextView \"BETA\"", screen);
                // The button now offers the way back to LIVE.
                Assert.Contains("#EnvironmentChangeButton Button \"Switch to LIVE\"", screen);
            }
        }

        [Fact]
        public void TheSettingsRefuse_AProfileWithoutAName_APasswordTooShortOrUnlikeItsConfirmation()
        {
            using (var phone = SignedIn())
            {
                Drawer(phone, "Settings");
                var screen = phone.Run("pick SettingsListView 1", "type first_name ", "menu Save", "pick SettingsListView 1");
                // An empty first name is not saved: the reopened profile still shows the old one.
                Assert.Contains("#first_name FloatLabeledEditText \"Jordan\"", screen);

                screen = phone.Run("back", "pick SettingsListView 2", "type Password abc", "type ConfirmPassword abc");
                // A matching but three-letter password keeps the button disabled.
                Assert.Contains("#SetNewPassword Button \"Set New Password\" (disabled)", screen);
                screen = phone.Run("type Password newpass1", "type ConfirmPassword newpass2");
                Assert.Contains("#SetNewPassword Button \"Set New Password\" (disabled)", screen);
                // A newline is appended so the match needs the line to end right after the label.
                // It fails if the disabled flag is still shown, even on the last line.
                Assert.Contains("#SetNewPassword Button \"Set New Password\"\n", phone.Run("type ConfirmPassword newpass1") + "\n");
            }
        }
    }
}
