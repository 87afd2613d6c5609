/*
 * Tests invoicing on a phone, mostly signed in as the admin, with each invoice started from an
 * estimate's list row. Panels opens an estimate's invoice creation and leaves the estimate
 * unlocked. Invoice saves an invoice of all panels without mailing it. Screens keeps every
 * intermediate screen so one-off lines such as printed: are caught, and Invoices reaches the
 * invoice list through the Accounting drawer entry. The tests create, mail, pay, split, print,
 * renumber and void invoices, check that overpayments and duplicate numbers are refused and that
 * the payment buttons are disabled for the owner, and work the owner's payables.
 */
using System.IO;
using System.Linq;
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>Invoices from an estimate's panels, their list, details, payments, void, notes, e-mail, print and commissions; the accounting home and payables.</summary>
    [Collection("Device")]
    public class InvoicingTests : EstimatesPhone
    {
        /// <summary>
        /// Invoices are created and paid as this account; the owner is used only to check the
        /// disabled buttons and the payables.
        /// </summary>
        internal const string Admin = "taylor.brooks@estimates.example";
        internal const string AdminPassword = "admin1234";
        /// <summary>
        /// Tap commands whose targets are list row texts. Once an estimate has an invoice its row
        /// gains " | " and the invoice number, so tests append that.
        /// </summary>
        internal const string Civic = "tap 19 Honda Civic | (50002) | Sunrise Motors | Taylor Brooks | $156.96 | P";
        const string Camry = "tap 19 Toyota Camry | (50003) | Sunrise Motors | Taylor Brooks | $259.80 | P";
        const string Ford = "tap 19 Ford F-150 | (10001) | Whitfield, Dana | Jordan Reyes | Spring Hail Event, North Lot | $886.76 | P";

        /// <summary>From the estimate list: the estimate's Create New Invoice, Do Nothing to the lock, its panels.</summary>
        static string Panels(IsolatedPhone phone, string estimate) =>
            phone.Run(estimate, "tap createEditInvoiceButton", "wait", "answer Do Nothing", "wait");

        /// <summary>An invoice of the estimate's panels as they come, saved, not mailed, back on the estimate list.</summary>
        static void Invoice(IsolatedPhone phone, string estimate)
        {
            Panels(phone, estimate);
            // The first Save accepts the panels and opens the invoice form. The second saves the
            // invoice, which brings up the Send Invoice question.
            Assert.Contains("dialog: Send Invoice", phone.Run("menu Save", "wait", "menu Save", "wait"));
            // No skips mailing and returns to the estimate list.
            phone.Run("answer No", "wait");
        }

        /// <summary>Every screen the commands give, one after the other (a line that shows once, like printed:, is on one of them).</summary>
        internal static string Screens(IsolatedPhone phone, params string[] commands) => string.Concat(commands.Select(phone.Send));

        /// <summary>
        /// Row 1 of the accounting home is Invoices, as the payables test shows.
        /// </summary>
        static string Invoices(IsolatedPhone phone)
        {
            Drawer(phone, "Accounting");
            return phone.Run("pick AccountingHome_List 1", "wait");
        }

        [Fact]
        public void ANewInvoiceOfAnEstimatesPanels_EditedAndSaved_IsListedFoundAndPaidFromThePaidInFullList()
        {
            using (var phone = SignedIn(Admin, AdminPassword))
            {
                var screen = Panels(phone, Civic);
                Assert.Contains("[Select Panels]", screen);
                // Each panel line starts ticked, so an untouched Save invoices all of them, here
                // one line of $145.00.
                Assert.Contains("1. [x]  - RENTAREL | $145.00", screen);

                screen = phone.Run("menu Save", "wait");
                // The first invoice is numbered 1001, with the panel total and a discount of 5
                // filled in.
                Assert.Contains("#edit_invoice_number FloatLabeledEditText \"1001\"", screen);
                Assert.Contains("#edit_invoice_total_price FloatLabeledEditText \"145.00\" [Total Price Before Discount and Taxes]\n", screen);
                Assert.Contains("#edit_invoice_discount FloatLabeledEditText \"5\"", screen);
                // The total and number are replaced. The total field is labelled as the price
                // before discount and taxes, so the total mailed below, 124.11, is not the typed
                // 120.
                screen = phone.Run("tap edit_invoice_total_price", "type edit_invoice_total_price 120", "tap edit_invoice_number", "type edit_invoice_number 1050",
                    "tap edit_invoice_discount", "wait", "menu Save", "wait");
                Assert.Contains("dialog: Send Invoice The invoice has been created.", screen);
                Assert.Contains("tabs: *Estimate Contacts", phone.Run("answer OK", "wait"));
                // Mails captures only what this Save sends, and the lambda also keeps its screen
                // for the next assertion.
                var mails = Mails(() => screen = phone.Run("pick selectableContacts_ContactList 1", "menu Save", "wait"));
                Assert.Contains("[mail to ap@sunrise-motors.example] Invoice 1050 from Taylor Brooks, total 124.11", mails);
                // The estimate row now ends with the invoice number.
                Assert.Contains("19 Honda Civic | (50002) | Sunrise Motors | Taylor Brooks | $156.96 | P | 1050", screen);

                screen = Invoices(phone);
                Assert.Contains("#InvoicingAmountValue TextView \"$124.11\"", screen);
                Assert.Contains("1. 1050 | Sunrise Motors | '19 Honda Civic    Stock: S-2240 | $124.11", screen);
                // No invoice carries the number 1001 after the renumbering to 1050, and clearing
                // the search brings the one invoice back.
                Assert.Contains("(0 rows)", phone.Run("menu Filter", "type InvoicingSearchView 1001", "enter InvoicingSearchView", "wait"));
                Assert.Contains("(1 rows)", phone.Run("tap InvoicingSearchClear", "wait"));

                // The pay-in-full list shows each open invoice unselected. Picking it and saving
                // pays it, which empties the open list.
                screen = phone.Run("menu Pay in full", "wait");
                Assert.Contains("1. [ ] Selected | 1050 | Sunrise Motors | '19 Honda Civic    Stock: S-2240 | $124.11", screen);
                screen = phone.Run("pick lvCommon 1", "menu Save", "wait");
                Assert.Contains("[Invoices]", screen);
                Assert.Contains("#InvoicingListView PagedListView (0 rows)", screen);
                // The All filter still lists the paid invoice, with nothing left to pay.
                Assert.Contains("1. 1050 | Sunrise Motors | '19 Honda Civic    Stock: S-2240 | $0.00", phone.Run("tap InvoicingListFilterAll", "wait"));
            }
        }

        [Fact]
        public void AnInvoicesDetails_SplitPaymentWithANote_Email_Print_Commissions_ThenPaidInFull()
        {
            using (var phone = SignedIn(Admin, AdminPassword))
            {
                Invoice(phone, Ford);
                // The invoice total differs from the estimate's $886.76 because it comes from the
                // panels and the invoice's discount and taxes.
                Assert.Contains("1. 1001 | '19 Ford F-150    Stock: S-2231 | $569.67", Invoices(phone));
                var screen = phone.Run("pick InvoicingListView 1", "wait");
                Assert.Contains("[Invoice: 1001]", screen);
                Assert.Contains("Total Price: $569.67", screen);

                // Paying 300 of 569.67 leaves 269.67, and the payment's note is kept with the
                // invoice's notes.
                screen = phone.Run("tap Split payment", "wait", "type fle_payment_amount 300", "type fle_payment_notes Check 4410 received", "menu menu_save", "wait");
                Assert.Contains("Remaining Price: $269.67", screen);
                Assert.Contains("Check 4410 received", phone.Run("menu Notes", "wait"));
                phone.Send("back");

                // Resending mails the invoice to the contact picked here.
                var mails = Mails(() => phone.Run("tap Resend invoice", "wait", "pick selectableContacts_ContactList 1", "menu Save", "wait"));
                Assert.Contains("[mail to dana.whitfield@mail.example] Invoice 1001 from Taylor Brooks, total 569.67", mails);

                phone.Run("pick InvoicingListView 1", "wait");
                // Screens is needed because the printed: line shows on only one screen. The file
                // is named after the screen title, colon included.
                screen = Screens(phone, "menu Print", "answer No", "wait");
                Assert.Contains("printed: " + Path.Combine(Data, "Printed", "Invoice: 1001.pdf"), screen);
                Assert.Contains("(Total 569.67) Tj", File.ReadAllText(Path.Combine(Data, "Printed", "Invoice: 1001.pdf")));

                Assert.Contains("[Tech Commissions]", phone.Run("tap Commissions", "wait"));
                // Two backs return to the open list, which still holds the partly paid invoice.
                Assert.Contains("#InvoicingListView PagedListView (1 rows)", phone.Run("back", "wait", "back", "wait"));

                // Paid in full, confirmed with Yes, clears the remainder and leaves the open list
                // empty.
                screen = phone.Run("pick InvoicingListView 1", "wait", "tap Paid in full", "answer Yes", "wait");
                Assert.Contains("[Invoices]", screen);
                Assert.Contains("(0 rows)", screen);
                Assert.Contains("1. 1001 | '19 Ford F-150    Stock: S-2231 | $0.00", phone.Run("tap InvoicingListFilterAll", "wait"));
            }
        }

        [Fact]
        public void APaymentIsCheckedAgainstWhatIsDue_AVoidInvoiceLeavesTheListsAndFreesItsEstimate_OnlyAnAdminPays()
        {
            using (var phone = SignedIn(Admin, AdminPassword))
            {
                Invoice(phone, Civic);
                Invoices(phone);
                // 149.12 is one cent over the 149.11 due, so the split payment is refused.
                var screen = phone.Run("pick InvoicingListView 1", "wait", "tap Split payment", "wait", "type fle_payment_amount 149.12", "menu menu_save", "answer Yes", "wait");
                Assert.Contains("dialog: Failed to split payment [OK]", screen);
                // Paying exactly 149.11 leaves $0.00, after which both payment buttons are
                // disabled.
                screen = phone.Run("answer OK", "type fle_payment_amount 149.11", "menu menu_save", "wait");
                Assert.Contains("Remaining Price: $0.00", screen);
                Assert.Contains("#Invoicing_InvoiceDetailsPaidInFull StateButton \"Paid in full\" (disabled)", screen);
                Assert.Contains("#Invoicing_InvoiceDetailsSplitPayment StateButton \"Split payment\" (disabled)", screen);

                phone.Run("back", "back", "wait");
                Drawer(phone, "Estimates");
                Panels(phone, Camry);
                // The first invoice already uses 1001, so typing it again is refused.
                screen = phone.Run("menu Save", "wait", "type edit_invoice_number 1001", "menu Save", "wait");
                Assert.Contains("dialog: Duplicate Invoice This invoice number is already in use. Please change the number. [OK]", screen);
                // Two OKs close the dialogs, 1002 is accepted, and No skips mailing.
                phone.Run("answer OK", "answer OK", "type edit_invoice_number 1002", "menu Save", "wait", "answer No", "wait");
                // Voiding asks for confirmation and then opens the void note's screen, which
                // starts with no notes.
                screen = phone.Run(Camry + " | 1002", "tap createEditInvoiceButton", "wait", "tap Void invoice", "answer Yes", "wait");
                Assert.Contains("#noNotes TextView \"No notes\"", screen);
                screen = phone.Run("type newNote Customer cancelled the repair", "menu Save", "wait");
                Assert.Contains("[19 Toyota Camry]", screen);
                // After the void the estimate offers Create New Invoice again, so it can be
                // invoiced anew.
                Assert.Contains("#createEditInvoiceButton StateButton \"Create New Invoice\"", screen);
                phone.Run("back", "wait");
                // Nothing is open: one invoice is paid and the other void.
                Assert.Contains("(0 rows)", Invoices(phone));
                // All lists only the paid invoice, not the void one.
                Assert.Contains("1. 1001 | Sunrise Motors | '19 Honda Civic    Stock: S-2240 | $0.00", phone.Run("tap InvoicingListFilterAll", "wait"));
                Assert.Contains("#lvCommon PagedListView (0 rows)", phone.Run("menu Pay in full", "wait"));

                phone.Run("back", "back", "wait");
                Drawer(phone, "Logout");
                // The same phone signs in again as the owner, so the invoice seen next is the one
                // the admin paid.
                SignIn(phone, Owner, OwnerPassword);
                screen = phone.Run(Civic + " | 1001", "tap createEditInvoiceButton", "wait");
                Assert.Contains("#Invoicing_InvoiceDetailsPaidInFull StateButton \"Paid in full\" (disabled)", screen);
                Assert.Contains("#Invoicing_InvoiceDetailsSplitPayment StateButton \"Split payment\" (disabled)", screen);
                // For the owner every payment-related button on the invoice is disabled,
                // commissions included.
                Assert.Contains("#Invoicing_InvoiceDetailsCommissions StateButton \"Commissions\" (disabled)", screen);
            }
        }

        [Fact]
        public void TheAccountingHomeOpensPayables_OpenAndAll_SearchedViewedPrintedAndPaid()
        {
            using (var phone = SignedIn())
            {
                var screen = Drawer(phone, "Accounting");
                // The accounting home offers exactly these three entries.
                Assert.Contains("#AccountingHome_List ListView (3 rows)\n    1. Invoices\n    2. Payables\n    3. Statements", screen);

                screen = phone.Run("pick AccountingHome_List 2", "wait");
                Assert.Contains("#totalOpenPayablesAmount TextView \"$240.00\"", screen);
                // Open payables are grouped under a vendor heading row, so one open payable makes
                // two rows. The total counts only open payables.
                Assert.Contains("#payableList ListView (2 rows)\n    1. Lee Park\n    2. 2002 - 0 | Lee Park | $240.00 | Due 04/19/2025", screen);
                // Show all adds the paid payable as row 3, with nothing due.
                Assert.Contains("3. 2001 - 0 | Lee Park | $0.00 | Due 03/05/2025", phone.Run("tap payableShowAll"));
                screen = phone.Run("menu Search", "type payableSearchBox 2001");
                // Searching a number keeps its heading and that payable, and drops the other.
                Assert.Contains("(2 rows)", screen);
                Assert.DoesNotContain("2002 - 0", screen);

                // Back on the open view, row 2 is the open payable, since row 1 is its heading.
                screen = phone.Run("tap payableSearchClear", "tap payableShowOpen", "pick payableList 2", "wait");
                Assert.Contains("[Payable Report]", screen);
                Assert.Contains("printed: " + Path.Combine(Data, "Printed", "Payable Report.pdf"), Screens(phone, "menu Print", "wait"));
                // The printed report is read as PDF text, where the invoice number appears as a
                // literal string before Tj.
                Assert.Contains("(Invoice 2002) Tj", File.ReadAllText(Path.Combine(Data, "Printed", "Payable Report.pdf")));

                Assert.Contains("dialog: Success Invoice 2002 has been paid in full. [OK]", phone.Run("menu Pay in full", "wait"));
                screen = phone.Run("answer OK", "wait");
                // With the only open payable paid, the open total and the open list are both
                // empty.
                Assert.Contains("#totalOpenPayablesAmount TextView \"$0.00\"", screen);
                Assert.Contains("#payableList ListView (0 rows)", screen);
            }
        }
    }
}
