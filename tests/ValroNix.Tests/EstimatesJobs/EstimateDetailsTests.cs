/*
 * Drives the seeded estimate's detail screens on a phone through scripted commands and checks the
 * text each screen shows. Every test starts from OnTheEstimate, which signs in as the owner and
 * opens the estimate's menu, and the using block disposes the phone at the end. The tests add and
 * edit contacts, keep insurance fields, add a note, mail the estimate while Mails captures the
 * console, sign and print the report into Data, and check the input rules that disable Save or
 * raise a dialog.
 */
using System;
using System.IO;
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>An estimate's contacts, insurance, notes, e-mail and report, from its menu.</summary>
    [Collection("Device")]
    public class EstimateDetailsTests : EstimatesPhone
    {
        /// <summary>The owner's phone on the menu of the seeded estimate 1, the '19 Ford F-150 of Dana Whitfield.</summary>
        IsolatedPhone OnTheEstimate()
        {
            var phone = SignedIn();
            // Row 1 of the list is a day heading, so row 2 is the seeded estimate. Checking the
            // menu title here stops a test from running on the wrong screen.
            Assert.Contains("[19 Ford F-150]", phone.Run("pick list 2", "wait"));
            return phone;
        }

        [Fact]
        public void TheEstimatesContacts_OnePickedFromTheCompanys_ACustomOne_AndOneEdited()
        {
            using (var phone = OnTheEstimate())
            {
                // Imports the first company contact. The assertion after Import expects it as row
                // 2, behind the estimate's own contact in row 1.
                phone.Run("tap projectEstimateInformation", "wait", "menu Import Global Contacts", "wait", "pick selectableContacts_ContactList 1");
                Assert.Contains("2. Natarajan, Priya | (217) 555-0133 | Prairie Mutual | Insurance Adjuster", phone.Run("menu Import", "wait"));

                // The third contact type is the one the saved row shows as Invoicing Contact. The
                // typed e-mail is not part of the list row.
                phone.Run("menu Add", "wait", "pick Edit_Contact_ContactTypes 3", "type Edit_Estimate_Contact_FirstName Lee",
                    "type Edit_Estimate_Contact_LastName Ambrose", "type Edit_Estimate_EmailAddress lee@ambrose.example");
                Assert.Contains("3. Ambrose, Lee | Invoicing Contact", phone.Run("menu Save", "wait"));

                // The city is not in the list row, so finding it on the edit screen shows the
                // stored contact was loaded rather than a blank form.
                var screen = phone.Run("pick contact_list 1", "wait");
                Assert.Contains("#Edit_Estimate_Contact_City FloatLabeledEditText \"Springfield\"", screen);
                phone.Run("type Edit_Estimate_Contact_LastName Whitfield-Ross");
                // Saving an edit replaces row 1 in place instead of adding a row, which is why the
                // menu still counts three contacts.
                Assert.Contains("1. Whitfield-Ross, Dana | (217) 555-0111 | Vehicle Owner", phone.Run("menu Save", "wait"));
                Assert.Contains("#projectEstimateInformationText TextView \"Contacts (3)\"", phone.Run("back", "wait"));
            }
        }

        [Fact]
        public void TheEstimatesInsurance_IsKept()
        {
            using (var phone = OnTheEstimate())
            {
                // Answering OK takes the date picker's preset day, which the reopened form shows
                // as today's date in M/d/yyyy. The deductible is typed after tapping Additional
                // Information, and that is tapped again when the form is reopened.
                phone.Run("tap projectEstimateInsurance", "wait", "type EditInsurance_InsuranceCompany Prairie Mutual", "type EditInsurance_ClaimNumber CL-7781",
                    "tap EditInsurance_DateOfLoss", "answer OK", "pick EditInsurance_TypeOfLoss 2", "tap Additional Information", "type EditInsurance_Deductible 500");
                Assert.Contains("[19 Ford F-150]", phone.Run("tap Save", "wait"));

                var screen = phone.Run("tap projectEstimateInsurance", "wait", "tap Additional Information");
                Assert.Contains("#EditInsurance_ClaimNumber FloatLabeledEditText \"CL-7781\"", screen);
                Assert.Contains("#EditInsurance_DateOfLoss EditText \"" + DateTime.Today.ToString("M/d/yyyy") + "\"", screen);
                Assert.Contains("#EditInsurance_TypeOfLoss Spinner \"Collision\"", screen);
                Assert.Contains("#EditInsurance_Deductible FloatLabeledEditText \"500\"", screen);
            }
        }

        [Fact]
        public void ANote_IsListed()
        {
            using (var phone = OnTheEstimate())
            {
                phone.Run("tap projectEstimateNotes", "wait", "type NoteField Hood dents counted: 42");
                // Notes (2) means one note was already there before this save.
                Assert.Contains("#projectEstimateNotesText TextView \"Notes (2)\"", phone.Run("menu Save", "wait"));
                // The pattern pins the order: the new note on row 2 directly above the older note
                // on row 3. The time is left as .* because it depends on when the test runs.
                Assert.Matches(@"2\. Jordan Reyes on .*: \| Hood dents counted: 42\n    3\. .*Customer drops", phone.Run("tap projectEstimateNotes", "wait"));
            }
        }

        [Fact]
        public void TheEstimate_IsEmailedToChosenContacts_AndTheMailIsInItsHistory()
        {
            using (var phone = OnTheEstimate())
            {
                // One estimate contact, the second company contact and a typed custom address are
                // chosen, so three mails must go out.
                phone.Run("tap projectEstimateEmail", "wait", "pick selectableContacts_ContactList 1", "menu Global Contacts", "wait", "pick selectableContacts_ContactList 2",
                    "menu Custom", "wait", "type selectableContacts_CustomContact claims@prairie.example", "tap Add");
                // Mails swaps Console.Out only while Save runs, so only the mails sent by that
                // Save are captured. The lock question shows on the same screen.
                var mails = Mails(() => Assert.Contains("dialog: Lock Estimate?", phone.Run("menu Save", "wait")));
                Assert.Contains("[mail to dana.whitfield@mail.example] Estimate 1 from Jordan Reyes, total 886.76.", mails);
                Assert.Contains("[mail to ap@sunrise-motors.example] Estimate 1", mails);
                Assert.Contains("[mail to claims@prairie.example] Estimate 1", mails);

                Assert.Contains("[19 Ford F-150]", phone.Run("answer Do Nothing", "wait"));
                Assert.Contains("1. Jordan Reyes on ", phone.Run("tap projectEstimateEmail", "wait", "menu Email History", "wait"));
                // show re-reads the current history screen without a new action, so this checks
                // the rest of the same row.
                Assert.Contains(": | Emailed to dana.whitfield@mail.example, ap@sunrise-motors.example, claims@prairie.example.", phone.Run("show"));
            }
        }

        [Fact]
        public void TheReport_IsSigned_AndPrinted()
        {
            using (var phone = OnTheEstimate())
            {
                Assert.Contains("EstimateReport.pdf", phone.Run("tap projectEstimatePrint", "wait"));
                phone.Run("menu Signature", "wait", "draw SignaturePadView 10,40 60,10 110,45 160,15", "menu Save signature", "wait");
                var printed = Path.Combine(Data, "Printed", "Estimate Report.pdf");
                // Screens keeps every screen, because the printed: line shows on only one of them.
                // The printed file is named after the report's title, with a space, unlike the
                // preview's name.
                Assert.Contains("printed: " + printed, InvoicingTests.Screens(phone, "menu Print", "wait"));
                // The PDF is read as plain text, where each report line appears as a literal
                // string before a Tj operator.
                var pdf = File.ReadAllText(printed);
                Assert.Contains("(Customer Dana Whitfield) Tj", pdf);
                Assert.Contains("(Total 886.76) Tj", pdf);
                Assert.Contains("(Signed http://", pdf);
            }
        }

        [Fact]
        public void AContactNeedsBothNames_ACustomMailAValidAddress_ANoteItsText()
        {
            using (var phone = OnTheEstimate())
            {
                phone.Run("tap projectEstimateInformation", "wait", "menu Add", "wait");
                Assert.Contains("menu: Save (disabled)", phone.Run("type Edit_Estimate_Contact_FirstName Lee"));
                // The trailing newline makes sure Save is not followed by (disabled).
                Assert.Contains("menu: Save\n", phone.Run("type Edit_Estimate_Contact_LastName Ambrose"));
                // A blank first name disables Save again. The next line shows the same rule for an
                // existing contact's last name.
                Assert.Contains("menu: Save (disabled)", phone.Run("type Edit_Estimate_Contact_FirstName  "));
                Assert.Contains("menu: Save (disabled)", phone.Run("back", "wait", "pick contact_list 1", "wait", "type Edit_Estimate_Contact_LastName  "));

                phone.Run("back", "back", "wait", "tap projectEstimateEmail", "wait", "menu Custom", "wait", "type selectableContacts_CustomContact claims-at-prairie");
                Assert.Contains("dialog: Please enter a valid email address.", phone.Run("tap Add", "wait"));
                // After OK the invalid address has not been added, so the list of chosen contacts
                // stays empty.
                Assert.Contains("#selectableContacts_ContactList ListView (0 rows)", phone.Run("answer OK"));

                Assert.Contains("dialog: Please enter a note.", phone.Run("back", "wait", "tap projectEstimateNotes", "wait", "menu Save", "wait"));
            }
        }
    }
}
