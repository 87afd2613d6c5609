/*
 * Checks the estimate list and an estimate's menu on a phone driven by scripted commands, signed
 * in as the owner, the tech or a third account as each test needs. Ford is the seeded estimate's
 * row as the list renders it. Car holds the commands that give a new estimate a vehicle type and
 * save it, and tests repeat it to create estimates. Filtered wraps one round trip through the
 * filter screen and cuts the row count out of the list screen. The tests cover search and paging,
 * each filter, VIN scans, a new estimate's vehicle, totals, lock and unlock, project/site
 * assignment, deletion, and the vehicle, lock and monthly-limit rules.
 */
using System.Linq;
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>The estimate list (search, pages, filters, a scanned VIN), a new estimate and its vehicle, lock, delete, and the rules they rest on.</summary>
    [Collection("Device")]
    public class EstimatesTests : EstimatesPhone
    {
        /// <summary>
        /// Matched with Contains, so every field of the row, from vehicle to the trailing letter,
        /// must render exactly like this.
        /// </summary>
        const string Ford = "19 Ford F-150 | (10001) | Whitfield, Dana | Jordan Reyes | Spring Hail Event, North Lot | $886.76 | P";
        /// <summary>
        /// A vehicle type is the one field Save insists on (see the Rules test), so these three
        /// steps are enough to create an estimate.
        /// </summary>
        static readonly string[] Car = { "tap projectEstimateVehicle", "pick vehicle_type_spinner 2", "menu Save" };

        /// <summary>Opens the filter screen, makes the changes, goes back to the list and gives its row count.</summary>
        static string Filtered(IsolatedPhone phone, params string[] changes) =>
            phone.Run(new[] { "menu Filter estimates" }.Concat(changes).Concat(new[] { "back", "wait" }).ToArray()).Split("PagedListView2 ")[1].Split('\n')[0];

        [Fact]
        public void TheListShowsItsEstimates_SearchFindsOne_ScrollingLoadsTheNextPageToTheEnd()
        {
            using (var phone = SignedIn())
            {
                // Day headings sit between estimate rows, so (5 rows) counts both kinds. Row 2 is
                // the seeded estimate under the first heading.
                Assert.Contains("(5 rows)\n    1. Friday, March 14, 2025 | $886.76\n    2. " + Ford + "\n    3. Monday, March 10, 2025 | $416.76", phone.Run("wait"));
                var screen = phone.Run("menu Search", "type searchBox civic", "enter searchBox", "wait");
                // The search keeps a match's heading with it, which makes two rows for one
                // estimate.
                Assert.Contains("(2 rows)\n    1. Monday, March 10, 2025 | $156.96\n    2. 19 Honda Civic | (50002) | Sunrise Motors | Taylor Brooks | $156.96 | P", screen);
                Assert.Contains("(5 rows)", phone.Run("tap searchBoxClear", "wait"));

                // Each pass adds an estimate and goes back to the list, eight new estimates in
                // all.
                for (var i = 0; i < 8; i++)
                    phone.Run(new[] { "menu Add estimate" }.Concat(Car).Append("back").ToArray());
                screen = phone.Run("wait");
                // The first load shows 13 rows while the list holds one more. The seeded row
                // asserted as row 13 marks where the first page ends.
                Assert.Contains("(13 rows)", screen);
                Assert.Contains("13. 19 Toyota Camry | (50003) | Sunrise Motors | Taylor Brooks | $259.80 | P", screen);
                // Scrolling fetches the next page, which brings in the last row (14).
                screen = phone.Run("scroll list", "wait");
                Assert.Contains("(14 rows)", screen);
                Assert.Contains("14. 19 Honda Civic | (50002) | Sunrise Motors | Taylor Brooks | $156.96 | P", screen);
                // A further scroll at the end finds nothing new, so the count stays at 14.
                Assert.Contains("(14 rows)", phone.Run("scroll list", "wait"));
            }
        }

        [Fact]
        public void TheFilterScreenNarrowsTheListByEachFilter_TurnedOffTheListIsWhole()
        {
            using (var phone = SignedIn())
            {
                // Each call turns off the filter the previous call turned on before enabling the
                // next, so every count reflects one filter alone. This one is the date filter,
                // with a typed from-date.
                Assert.Equal("(2 rows)", Filtered(phone, "tap filter_by_date_enabled", "tap from_date", "type DatePicker 2025-03-11", "answer OK", "menu Apply"));
                Assert.Equal("(3 rows)", Filtered(phone, "tap filter_by_date_enabled", "tap filter_by_estimator_enabled", "pick selected_estimator 3"));
                // The second estimate status matches no estimate.
                Assert.Equal("(0 rows)", Filtered(phone, "tap filter_by_estimator_enabled", "tap filter_by_estimate_status_enabled", "pick selected_estimate_status 2"));
                Assert.Equal("(2 rows)", Filtered(phone, "tap filter_by_estimate_status_enabled", "tap filter_by_repair_operation_status_enabled", "pick selected_repair_operation_status 6"));
                // The supplements filter, on with nothing else set, leaves no row.
                Assert.Equal("(0 rows)", Filtered(phone, "tap filter_by_repair_operation_status_enabled", "tap filter_by_supplements_enabled"));
                // Picks the second project and its first site. back closes the site picker before
                // Apply.
                Assert.Equal("(2 rows)", Filtered(phone, "tap filter_by_supplements_enabled", "tap filter_by_project_site_enabled", "tap select_project_and_site", "wait",
                    "pick site_selection_filter_project_selection 2", "wait", "pick site_selection_filter_site_selection 1", "back", "menu Apply"));
                // With the last filter turned off and nothing else on, the list is back to its 5
                // rows.
                Assert.Equal("(5 rows)", Filtered(phone, "tap filter_by_project_site_enabled", "menu Apply"));
            }
        }

        [Fact]
        public void TheTechScansVins_ANewOneStartsAnEstimateWithItsVehicleDecoded_ScannedAgainItFiltersTheList()
        {
            using (var phone = SignedIn(Tech, TechPassword))
            {
                // A short, malformed VIN only raises a toast and creates nothing.
                Assert.Contains("toast: Invalid VIN Scanned", phone.Run("tap scanVin", "type EditText 1FT-12", "tap Scan"));
                // A well-formed VIN starts a new estimate and opens its vehicle screen with year
                // and type already decoded.
                var screen = phone.Run("tap scanVin", "type EditText 1FTEW1EP5KFA20002", "tap Scan", "wait");
                Assert.Contains("#floatlabel_year FloatLabeledEditText \"2019\"", screen);
                Assert.Contains("#vehicle_type_spinner Spinner \"Truck\"", screen);
                // The new row has no customer (--), the tech as estimator and a zero total.
                Assert.Contains("2. 19 Ford | (20002) | -- | Sam Ortega | $0.00 | P", phone.Run("back", "back", "wait"));

                // Scanning the same VIN again finds the estimate just made instead of starting
                // another.
                Assert.Contains("dialog: Previous Estimate Found", phone.Run("tap scanVin", "type EditText 1FTEW1EP5KFA20002", "tap Scan", "wait"));
                screen = phone.Run("answer View Previous", "wait");
                // View Previous fills the search box with the VIN, so the list shows that estimate
                // and its heading (2 rows).
                Assert.Contains("#searchBox FloatLabeledEditText \"1FTEW1EP5KFA20002\"", screen);
                Assert.Contains("(2 rows)", screen);
            }
        }

        [Fact]
        public void ANewEstimateFromTheList_ItsVehicleDecodedAndFilledIn_IsListed_ItsVehicleEditedKeepsItsFields()
        {
            using (var phone = SignedIn())
            {
                phone.Run("menu Add estimate", "tap projectEstimateVehicle", "type floatlabel_vin 1FTEW1EP5KFA20002", "tap decode_button", "wait");
                // The plate is typed in lower case here and is expected back upper-cased after
                // reopening.
                var screen = phone.Run("pick model_spinner 2", "pick color_spinner 6", "type floatlabel_plate ab 123", "type floatlabel_mileage 12500", "menu Save", "wait");
                Assert.StartsWith("[19 Ford F-150]", screen);
                // A new estimate has no operations yet, so its total is $0.00.
                Assert.Contains("#totalRepairPrice TextView \"$0.00\"", screen);
                // Tax labor is expected ticked on the new estimate's rates without the test
                // setting it.
                Assert.Contains("#Rates_taxLabor CheckBox \"Tax labor\" [x]", phone.Run("tap projectEstimateRates", "wait"));
                phone.Run("back", "wait");

                screen = phone.Run("tap projectEstimateVehicle", "wait");
                Assert.Contains("#vehicle_type_spinner Spinner \"Truck\"", screen);
                Assert.Contains("#color_spinner Spinner \"Red\"", screen);
                Assert.Contains("#floatlabel_plate FloatLabeledEditText \"AB 123\"", screen);
                Assert.Contains("#floatlabel_mileage FloatLabeledEditText \"12500\"", screen);
                // Only the mileage is changed. Reopening shows 13000 while the decoded fields
                // checked above stay as they were.
                phone.Run("type floatlabel_mileage 13000", "menu Save", "wait");
                Assert.Contains("#floatlabel_mileage FloatLabeledEditText \"13000\"", phone.Run("tap projectEstimateVehicle", "wait"));
                // The new estimate lists as row 2 under its heading, with the owner as estimator.
                Assert.Contains("2. 19 Ford F-150 | (20002) | -- | Jordan Reyes | $0.00 | P", phone.Run("back", "back", "wait"));
            }
        }

        [Fact]
        public void AnEstimatesMenuShowsItsTotals_LockAndUnlock_ThenAnEstimateDeletedLeavesTheList()
        {
            using (var phone = SignedIn())
            {
                var screen = phone.Run("pick list 2", "wait");
                // The seeded estimate's stored totals: 4 labor hours, $150 of parts and $886.76
                // overall, the amount the list row shows.
                Assert.Contains("#totalLaborHours TextView \"4.00\"", screen);
                Assert.Contains("#totalPartsPrice TextView \"$150.00\"", screen);
                // The RENTAREL line: the hood's 255 and one oversize (25), with its aluminum add-on (25% of 255).
                Assert.Contains("#rentarelTotalPrice TextView \"$343.75\"", screen);
                Assert.Contains("#totalRepairPrice TextView \"$886.76\"", screen);
                Assert.Contains("dialog: Lock Estimate", phone.Run("menu Lock estimate"));
                // Once locked, opening the photos asks first.
                Assert.Contains("dialog: Estimate Locked", phone.Run("answer Yes", "wait", "tap projectEstimatePhoto"));
                // No declines to continue, and the same menu item now offers to unlock.
                Assert.Contains("dialog: Unlock Estimate", phone.Run("answer No", "menu Lock estimate"));
                // Unlocked, the operations screen opens without a dialog.
                Assert.StartsWith("[Select Panel]", phone.Run("answer Yes", "wait", "tap rentarelOeprations", "wait"));

                // North Lot ticked, then the project left and picked again (no site ticked): Done links no site.
                phone.Run("back", "back", "wait", "hold list 4", "answer Assign project/site", "wait", "pick project_selection_spinner 2", "wait", "pick site_selection_list 1",
                    "pick project_selection_spinner 1", "wait", "pick project_selection_spinner 2", "wait");
                // Done leaves the row with no project or site part, unlike the seeded estimate's
                // row.
                Assert.Contains("4. 19 Toyota Camry | (50003) | Sunrise Motors | Taylor Brooks | $259.80 | P", phone.Run("menu Done", "wait"));

                // Holding a row opens its context menu, and Delete asks for confirmation.
                phone.Run("hold list 4", "answer Delete");
                screen = phone.Run("answer Yes", "wait");
                // One row fewer than the seeded 5, with the deleted vehicle gone from the whole
                // screen.
                Assert.Contains("(4 rows)", screen);
                Assert.DoesNotContain("Camry", screen);
            }
        }

        [Fact]
        public void Rules_AVehicleNeedsAType_ALockedEstimateAsksBeforeItsOperationsOpen()
        {
            using (var phone = SignedIn(Tech, TechPassword))
            {
                var screen = phone.Run("menu Add estimate", "tap projectEstimateVehicle", "type floatlabel_year 2021", "menu Save");
                // Saving a vehicle with only a year is refused until a type is chosen.
                Assert.Contains("dialog: Invalid Vehicle Information Please select a vehicle type [OK]", screen);
                // With a type, Save only warns that rates are missing. After OK the estimate's
                // menu opens, titled <Car> since no year, make or model is known.
                Assert.Contains("dialog: Warning Warning: Missing Rates", phone.Run("answer OK", "pick vehicle_type_spinner 2", "menu Save"));
                Assert.StartsWith("[<Car>]", phone.Run("answer OK", "wait"));

                phone.Run("menu Lock estimate", "answer Yes", "wait");
                // A locked estimate asks before its operations open, and No stays on the menu.
                Assert.Contains("dialog: Estimate Locked This estimate is locked. Do you want to continue?", phone.Run("tap rentarelOeprations"));
                Assert.StartsWith("[<Car>]", phone.Run("answer No", "wait"));
            }
        }

        [Fact]
        public void Rules_AFreeAccountIsWarnedAtItsThirdEstimateOfTheMonth_RefusedASixth_AndTheServerRefusesItToo()
        {
            using (var phone = SignedIn("lee.park@estimates.example", "lee12345"))
            {
                // Passes 1, 2, 4 and 5 add an estimate directly. On pass 3 Add estimate first
                // shows the approaching-limit dialog, and its OK then takes the place of the Add
                // command.
                for (var i = 1; i <= 5; i++)
                {
                    if (i == 3)
                        Assert.Contains("dialog: Approaching Monthly Limit", phone.Run("menu Add estimate"));
                    Assert.Contains("dialog: Warning Warning: Missing Rates", phone.Run((i == 3 ? new[] { "answer OK" } : new[] { "menu Add estimate" }).Concat(Car).ToArray()));
                    // OK dismisses the missing-rates warning, and back returns to the list for the
                    // next pass.
                    phone.Run("answer OK", "back");
                }
                // The sixth Add estimate is stopped by the app before any screen opens.
                Assert.Contains("dialog: Monthly Limit Reached", phone.Run("menu Add estimate"));
                Assert.StartsWith("[Estimates]", phone.Run("answer OK"));

                // The list searched to nothing, the app counts no estimate this month: the server still refuses a sixth.
                phone.Run("menu Search", "type searchBox zzz", "enter searchBox", "wait", "menu Add estimate");
                // The save fails with the server's refusal, so the limit holds even when the app's
                // own count says otherwise.
                Assert.Contains("dialog: Failed to save the  vehicle.", phone.Run(Car));
            }
        }
    }
}
