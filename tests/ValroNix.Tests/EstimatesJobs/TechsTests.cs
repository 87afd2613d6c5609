/*
 * Drives the estimates app on an isolated phone through tech assignment and checks each step
 * against the screen text that `phone.Run` returns. `Verify` goes through the drawer's Assign Tech
 * flow and `FordCommissions` through an estimate's long-press menu, and the tests build on what
 * each one leaves on screen. Every test takes a fresh signed-in phone inside `using`, so it is
 * disposed when the test ends. The "Device" collection keeps xUnit from running these tests in
 * parallel with others in that collection.
 */
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>Techs assigned from the drawer and from an estimate's menu, the tech's estimates, the commission lists and a tech's commission, panels and parts.</summary>
    [Collection("Device")]
    public class TechsTests : EstimatesPhone
    {
        /// <summary>
        /// Text of the Ford's row in the estimate list; the assertions add the site, total and tech
        /// to it.
        /// </summary>
        const string Ford = "19 Ford F-150 | (10001) | Whitfield, Dana | Jordan Reyes";
        /// <summary>
        /// Prefix of Sam's commission line when the estimate has a site; the siteless rows at 244,
        /// 251 and 273 show "Sam Ortega | " without the parenthesised part.
        /// </summary>
        const string Sam = "Sam Ortega (RENTAREL Tech) | ";

        /// <summary>The drawer's Assign Tech: Sam, the estimates' rows of the selection list ticked, Next.</summary>
        static string Verify(IsolatedPhone phone, params int[] rows)
        {
            Drawer(phone, "Assign Tech");
            // Row 2 of the tech list is Sam.
            phone.Run("pick TechSelectListview 2", "wait");
            // Each given row is ticked in turn; with no rows, Next is pressed with nothing
            // selected.
            foreach (var row in rows)
                phone.Send("pick list " + row);
            return phone.Run("menu Next", "wait");
        }

        /// <summary>From the estimate list: row 2's (the Ford's) Assign techs, Sam ticked, Next.</summary>
        static string FordCommissions(IsolatedPhone phone)
        {
            // Next stays disabled until a tech is ticked, so this is checked before the tick at
            // 170.
            Assert.Contains("menu: Next (disabled)", phone.Run("hold list 2", "answer Assign techs", "wait"));
            return phone.Run("tap \"Techs_SelectableTechAccountListCell_cbItem 2\"", "menu Next", "wait");
        }

        [Fact]
        public void AssignTechFromTheDrawer_TheServerRecordsIt_TheTechSeesOnlyHisEstimatesAndCommissions()
        {
            using (var phone = SignedIn())
            {
                // Rows 1 and 3 are the Camry and the Ford, which is the order the verification
                // screen lists them.
                var screen = Verify(phone, 1, 3);
                Assert.Contains("[Verification]", screen);
                Assert.Contains("#tech_name TextView \"Sam Ortega\"", screen);
                Assert.Contains("#vehicles ListView (2 rows)\n    1. 19 Toyota Camry\n    2. 19 Ford F-150", screen);
                screen = phone.Run("menu Save", "wait");
                Assert.Contains("[Estimates]", screen);
                Assert.Contains("19 Toyota Camry | (50003) | Sunrise Motors | Taylor Brooks | $259.80 | P | Sam Ortega", screen);
                Assert.Contains("Spring Hail Event, North Lot | $886.76 | P | Sam Ortega", screen);

                Drawer(phone, "Logout");
                // Signing in as Sam shows what a tech sees; the Civic, which was not assigned to
                // him, must be absent.
                screen = SignIn(phone, Tech, TechPassword);
                Assert.Contains("#list PagedListView2 (4 rows)", screen);
                Assert.DoesNotContain("Honda Civic", screen);

                screen = phone.Run("hold list 2", "answer Assign techs", "wait", "menu Next", "wait");
                Assert.Contains("[Tech Commissions]", screen);
                Assert.Contains("1. " + Sam + "100% Assigned | 45.00% Commission", screen);
                // The tech sees his percent, but not the $276.19 that the owner sees for the same
                // line at 220.
                Assert.DoesNotContain("$276.19", screen);
            }
        }

        [Fact]
        public void VerifyWithNoEstimateSelected_ListsNoVehicleAndSavesNoAssignment()
        {
            using (var phone = SignedIn())
            {
                // With no rows ticked, saving must add Sam to no row.
                var screen = Verify(phone);
                Assert.Contains("[Verification]", screen);
                Assert.Contains("#vehicles ListView (0 rows)", screen);
                screen = phone.Run("menu Save", "wait");
                Assert.Contains("[Estimates]", screen);
                Assert.DoesNotContain("Sam Ortega", screen);
            }
        }

        [Fact]
        public void ATechsCommissionOnAnEstimate_PercentAmountAndTheRest_AsTheCodeComputesThem()
        {
            using (var phone = SignedIn())
            {
                var screen = FordCommissions(phone);
                Assert.Contains("#SplitEvenly CheckBox \"Split evenly\" [x]", screen);
                // With Split evenly ticked, the only tech takes 100%; its percent field is
                // disabled at 221.
                Assert.Contains("1. " + Sam + "100% Assigned | 45.00% Commission | $276.19", screen);
                Assert.Contains("#WorkCompletedPercent EditText \"100.00\" [Work completed (%)] (disabled)", phone.Run("pick ListView 1", "wait"));

                // Unticking Split evenly enables the fields, and the amount for 100% reads 823.75.
                screen = phone.Run("back", "tap SplitEvenly", "pick ListView 1", "wait");
                Assert.Contains("#WorkCompletedAmount EditText \"823.75\"", screen);
                screen = phone.Run("tap WorkCompletedPercent", "type WorkCompletedPercent 30", "tap WorkCompletedAmount");
                // 30% of 823.75 is 247.125, shown as 247.13; the commission is 30% of the full
                // $276.19, which is 82.857 and shows as $82.86.
                Assert.Contains("#WorkCompletedAmount EditText \"247.13\"", screen);
                Assert.Contains("\"Percent Remaining: 70%\"", screen);
                Assert.Contains("\"Tech Commission: $82.86\"", screen);
                // The other field is recomputed when focus moves: 62 of 823.75 is 7.53%, 92%
                // remains, and 7.53% of $276.19 gives $20.80.
                screen = phone.Run("type WorkCompletedAmount 62", "tap WorkCompletedPercent");
                Assert.Contains("#WorkCompletedPercent EditText \"7.53\"", screen);
                Assert.Contains("\"Percent Remaining: 92%\"", screen);
                Assert.Contains("\"Tech Commission: $20.80\"", screen);
                // Assign remaining gives the tech whatever is left, here back up to 100.00.
                screen = phone.Run("tap Assign remaining");
                Assert.Contains("#WorkCompletedPercent EditText \"100.00\"", screen);
                Assert.Contains("\"Percent Remaining: 0%\"", screen);

                screen = phone.Run("tap WorkCompletedPercent", "type WorkCompletedPercent 30", "menu Save", "wait");
                Assert.Contains("1. " + Sam + "30% Assigned | 45.00% Commission | $82.86", screen);
                // The first Save confirms the commissions and the second saves the estimate, so
                // the list row gains Sam.
                Assert.Contains(Ford + " | Spring Hail Event, North Lot | $886.76 | P | Sam Ortega", phone.Run("menu Save", "wait"));

                // The seeded Camry (no site): Sam at his own 40% of its $240.00 RENTAREL.
                phone.Run("menu Search", "type searchBox camry", "enter searchBox", "wait", "hold list 2", "answer Assign techs", "wait");
                screen = phone.Run("tap \"Techs_SelectableTechAccountListCell_cbItem 2\"", "menu Next", "wait");
                Assert.Contains("1. Sam Ortega | 100% Assigned | 40.00% Commission | $96.00", screen);

                // A new estimate, at $0.00: an amount typed for Sam is no share of it, so his percent stays.
                phone.Run("back", "back", "wait", "tap searchBoxClear", "wait", "menu Add estimate", "tap projectEstimateVehicle", "pick vehicle_type_spinner 2", "menu Save", "wait", "back", "wait");
                phone.Run("hold list 2", "answer Assign techs", "wait", "tap \"Techs_SelectableTechAccountListCell_cbItem 2\"", "menu Next", "wait");
                screen = phone.Run("tap SplitEvenly", "pick ListView 1", "wait", "tap WorkCompletedAmount", "type WorkCompletedAmount 62", "tap WorkCompletedPercent");
                // The percent stays at 100.00 because the typed 62 cannot be a share of a $0.00
                // total.
                Assert.Contains("#WorkCompletedPercent EditText \"100.00\"", screen);
                Assert.Contains("1. Sam Ortega | 100% Assigned | 40.00% Commission | $0.00", phone.Run("menu Save", "wait"));
            }
        }

        [Fact]
        public void ATechsPanelsAndParts_PickedByPanel_GiveHisOperationsAndCommission()
        {
            using (var phone = SignedIn())
            {
                // Removing the project/site first makes the commission use Sam's own 40.00% rate,
                // not the 45.00% seen with the site.
                phone.Run("hold list 2", "answer Unassign project/site", "answer Yes", "wait");
                FordCommissions(phone);
                // By panel, each tab lists the estimate's operations of one kind, and picking a
                // row toggles its tick.
                var screen = phone.Run("tap ByPanel", "pick ListView 1", "wait");
                Assert.Contains("tabs: *RENTAREL | R&I | REPL | Conv. Body | Conv. Paint", screen);
                Assert.Contains("#listView ListView (1 rows)\n      1. [ ]", screen);
                Assert.Contains("#listView ListView (1 rows)\n      1. [x]", phone.Run("pick listView 1"));
                Assert.Contains("1. [ ]  - REPL - Mirror assembly | $32.50", phone.Run("menu REPL"));
                Assert.Contains("1. [x]  - REPL - Mirror assembly", phone.Run("pick listView 1"));
                // Select all ticks every operation on the Conv. Paint tab.
                Assert.Contains("1. [x]  - CONV - Paint Labor", phone.Run("menu Conv. Paint", "menu Select all"));
                // Conv. Body is left unticked, which is the one operation counted as remaining at
                // 272.
                Assert.Contains("1. [ ]  - CONV - Body Labor", phone.Run("menu Conv. Body"));

                screen = phone.Run("back", "wait");
                Assert.Contains("Operations Remaining\n1", screen);
                // The three ticked operations are the RENTAREL item, the mirror and the paint
                // labor.
                Assert.Contains("1. Sam Ortega | 3 Operations | 40.00% Commission | $150.50", screen);
                Assert.Contains(Ford + " | $886.76 | P | Sam Ortega", phone.Run("menu Save", "wait"));
            }
        }

        [Fact]
        public void AnInvoicesCommissionList_ListsTheTechsOfItsEstimate()
        {
            // This test signs in with the admin account taken from `InvoicingTests`, not the
            // owner.
            using (var phone = SignedIn(InvoicingTests.Admin, InvoicingTests.AdminPassword))
            {
                // Only row 3, the Ford, is assigned to Sam.
                Verify(phone, 3);
                // Opens the Ford row, now showing Sam, creates its invoice, answers the prompts
                // and saves.
                phone.Run("menu Save", "wait", "tap " + Ford + " | Spring Hail Event, North Lot | $886.76 | P | Sam Ortega", "tap createEditInvoiceButton", "wait",
                    "answer Do Nothing", "wait", "menu Save", "wait", "menu Save", "wait", "answer No", "wait");
                Drawer(phone, "Accounting");
                // The first accounting entry leads to the invoice list, whose first invoice's
                // Commissions screen must list Sam.
                var screen = phone.Run("pick AccountingHome_List 1", "wait", "pick InvoicingListView 1", "wait", "tap Commissions", "wait");
                Assert.Contains("[Tech Commissions]", screen);
                Assert.Contains("#ListView ListView (1 rows)\n    1. Sam Ortega", screen);
            }
        }
    }
}
