/*
 * Signs in as the admin from InvoicingTests, opens the second seeded quote and picks two estimates
 * for it. It then drives per-vehicle pricing, signing, preview, printing, e-mail and invoice
 * creation, checking the text of each screen. Files written under Data, the printed preview and
 * the cached invoice report, are read as raw PDF text, and the text Mails returns around an action
 * is searched for the mail sent. The first test makes a single invoice and follows it into
 * Accounting. The second changes the per-vehicle cost, toggles the estimates off and on, and makes
 * one invoice per vehicle.
 */
using System.IO;
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>A quote edited (estimates, per-vehicle cost, signature), previewed, printed, e-mailed and invoiced.</summary>
    [Collection("Device")]
    public class QuotesTests : EstimatesPhone
    {
        /// <summary>
        /// Start of the quote's list row; its number matches the 500 quote starting number the
        /// settings screen shows.
        /// </summary>
        const string Quote = "500 | Sunrise Motors hail batch";

        /// <summary>The admin's phone on the seeded quote, with its estimates picked anew: the admin's own Camry and Civic.</summary>
        IsolatedPhone OnTheQuote()
        {
            // Both tests start here as the admin, not the owner.
            var phone = SignedIn(InvoicingTests.Admin, InvoicingTests.AdminPassword);
            Drawer(phone, "Quotes");
            // Picking EstimationsList rows 2 and 3 toggles them. The second test shows this by
            // picking them again, which empties the quote.
            phone.Run("pick List 2", "wait", "tap Add estimates", "wait", "pick EstimationsList 2", "pick EstimationsList 3", "menu Done", "wait");
            return phone;
        }

        [Fact]
        public void AQuoteWithItsEstimatesAndAPerVehicleCost_IsSigned_Previewed_Printed_Emailed_AndInvoiced()
        {
            using (var phone = OnTheQuote())
            {
                // The per-vehicle cost times the quote's two estimates gives the new total: 2 ×
                // 200 = 400.00.
                var screen = phone.Run("tap Edit per vehicle cost", "wait", "type perVehicleCost 200");
                Assert.Contains("#newTotal TextView \"$400.00\"", screen);
                screen = phone.Run("menu Save", "wait");
                // Once saved, each estimate on the quote shows the per-vehicle cost in place of
                // its own price.
                Assert.Contains("#EstimateList ListView (2 rows)\n    1. 19 Toyota Camry | $200.00\n    2. 19 Honda Civic | $200.00", screen);
                Assert.Contains("#TotalPrice FloatLabeledEditText \"$400.00\"", screen);
                // Saving the quote returns to the quote list, whose row names both vehicles and
                // the new total.
                Assert.Contains("2. " + Quote + " | Multiple Vehicles (2019 Toyota Camry, 2019 Honda Civic) | $400.00", phone.Run("menu Save", "wait"));

                // The quote is reopened from the list before a signature is drawn and saved, so
                // the preview carries the signature.
                phone.Run("pick List 2", "wait", "tap AddSignature", "wait", "draw SignaturePadView 10,40 60,10 110,45 160,15", "menu Save signature", "wait");
                Assert.Contains("[Preview Quote]", phone.Run("tap Preview", "wait"));
                // Printing writes the preview to a PDF in Data's Printed folder, named after the
                // screen title.
                var printed = Path.Combine(Data, "Printed", "Preview Quote.pdf");
                Assert.Contains("printed: " + printed, InvoicingTests.Screens(phone, "menu Print", "wait"));
                var pdf = File.ReadAllText(printed);
                // The strings are matched together with their Tj text-showing operator, so the
                // check reads the page content as it was written to the file.
                Assert.Contains("(Vehicles 2   Per vehicle 200.00) Tj", pdf);
                Assert.Contains("(Signed http://", pdf);

                // Only the mail to the first picked contact is checked among what the e-mail step
                // sends.
                var mails = Mails(() => phone.Run("back", "tap Email quote", "wait", "pick selectableContacts_ContactList 1", "menu Save", "wait"));
                Assert.Contains("[mail to ap@sunrise-motors.example] Quote 500 from Taylor Brooks, total 400.00", mails);

                screen = phone.Run("pick List 2", "wait", "tap Create invoice", "wait");
                // Create invoice first asks for single or per-vehicle invoices.
                Assert.Contains("dialog: Create Invoice Would you like to create a single invoice or an invoice per vehicle?", screen);
                screen = phone.Run("answer Single", "wait");
                Assert.Contains("[New Invoice]", screen);
                Assert.Contains("#edit_invoice_total_price FloatLabeledEditText \"400.00\"", screen);
                // Saving the invoice asks whether to send it, and OK opens the contact tabs.
                Assert.Contains("dialog: Send Invoice", phone.Run("menu Save", "wait"));
                Assert.Contains("tabs: *Estimate Contacts", phone.Run("answer OK", "wait"));
                // Sending the invoice leaves the open-quote list empty, while All Quotes still
                // lists the quote.
                mails = Mails(() => screen = phone.Run("pick selectableContacts_ContactList 1", "menu Save", "wait"));
                Assert.Contains("[mail to ap@sunrise-motors.example] Invoice 1001 from Taylor Brooks", mails);
                Assert.Contains("#List ListView (0 rows)", screen);
                Assert.Contains("2. " + Quote, phone.Run("tap AllQuotesButton", "wait"));

                Drawer(phone, "Accounting");
                // The first invoice is numbered 1001 and keeps the quote's Multiple Vehicles
                // description.
                Assert.Contains("1. 1001 | Sunrise Motors | Multiple Vehicles", phone.Run("pick AccountingHome_List 1", "wait"));
                // The cached invoice report carries the 400.00 subtotal, which is the per-vehicle
                // total rather than the estimates' own prices.
                Assert.Contains("(Subtotal 400.00) Tj", File.ReadAllText(Path.Combine(Data, "cache", "NewInvoiceReport.pdf")));
                // Commissions for the invoice open after the second estimate is ticked and Next is
                // tapped.
                Assert.Contains("[Tech Commissions]", phone.Run("pick InvoicingListView 1", "wait", "tap Commissions", "wait",
                    "tap \"EstimateList_SelectableCell_CheckBox 2\"", "menu Next", "wait"));
            }
        }

        [Fact]
        public void APerVehicleCostStandsForEachOfTheQuotesEstimates_AQuoteWithoutEstimatesIsNotInvoiced_PerVehicleInvoices()
        {
            using (var phone = OnTheQuote())
            {
                var screen = phone.Run("tap Edit per vehicle cost", "wait");
                Assert.Contains("#estimatedTotal TextView \"$385.00\"", screen);
                // 150 × 2 estimates = 300.00.
                Assert.Contains("#newTotal TextView \"$300.00\"", phone.Run("type perVehicleCost 150"));
                Assert.Contains("#TotalPrice FloatLabeledEditText \"$300.00\"", phone.Run("menu Save", "wait"));
                // 150.004 saves the same 300.00 total, so the extra fraction of a cent does not
                // reach the total.
                phone.Run("tap Edit per vehicle cost", "wait", "type perVehicleCost 150.004");
                Assert.Contains("#TotalPrice FloatLabeledEditText \"$300.00\"", phone.Run("menu Save", "wait"));
                // A blank cost removes the per-vehicle price, and the estimates go back to their
                // own prices: 259.80 + 156.96 = 416.76.
                phone.Run("tap Edit per vehicle cost", "wait", "type perVehicleCost  ");
                screen = phone.Run("menu Save", "wait");
                Assert.Contains("1. 19 Toyota Camry | $259.80", screen);
                Assert.Contains("#TotalPrice FloatLabeledEditText \"$416.76\"", screen);

                // Picking the same two rows again toggles both off. This leaves an empty quote,
                // whose Save and every action button are disabled.
                screen = phone.Run("tap Add estimates", "wait", "pick EstimationsList 2", "pick EstimationsList 3", "menu Done", "wait");
                Assert.Contains("#EstimateList ListView (0 rows)", screen);
                Assert.Contains("menu: Save (disabled)", screen);
                Assert.Contains("#EditPerCarButton StateButton \"Edit per vehicle cost\" (disabled)", screen);
                Assert.Contains("#PreviewButton StateButton \"Preview\" (disabled)", screen);
                Assert.Contains("#CreateInvoiceButton StateButton \"Create invoice\" (disabled)", screen);
                Assert.Contains("#EmailQuoteButton StateButton \"Email quote\" (disabled)", screen);

                // Picking them once more restores both estimates before invoicing.
                phone.Run("tap Add estimates", "wait", "pick EstimationsList 2", "pick EstimationsList 3", "menu Done", "wait", "tap Create invoice", "wait");
                screen = phone.Run("answer Per Vehicle", "wait");
                // Per Vehicle asks for one discount across the two invoices, one invoice per
                // estimate.
                Assert.Contains("dialog: Discount Enter the discount percent for the 2 invoices.", screen);
                // After the discount entry, both invoices are created in one step.
                Assert.Contains("dialog: Success 2 invoices were successfully created! [OK]", phone.Run("type 5 0", "answer Create 2 Invoices", "wait"));
                phone.Run("answer OK", "menu home", "wait");

                Drawer(phone, "Accounting");
                screen = phone.Run("pick AccountingHome_List 1", "wait");
                // Invoice 1002 is listed above 1001. Each carries its own vehicle's estimate price
                // (156.96 and 259.80), not a per-vehicle cost.
                Assert.Contains("1. 1002 | Sunrise Motors | '19 Honda Civic    Stock: S-2240 | $156.96", screen);
                Assert.Contains("2. 1001 | Sunrise Motors | '19 Toyota Camry    Stock: S-2241 | $259.80", screen);
            }
        }
    }
}
