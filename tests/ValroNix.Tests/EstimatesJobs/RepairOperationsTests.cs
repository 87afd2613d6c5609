using System.Globalization;
using System.Text.RegularExpressions;
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.EstimatesJobs
{
    /// <summary>A panel's repair operation priced from the rate matrix, its parts and add-ons, and the estimate's rates and totals.</summary>
    [Collection("Device")]
    public class RepairOperationsTests : EstimatesPhone
    {
        const string Price = "#repairoperation_price TextView ";

        /// <summary>
        /// Takes the first dollar figure after #rentarelTotalPrice and parses it with the invariant
        /// culture, so commas are group separators and the dot is the decimal point whatever the
        /// machine's culture. A screen without that line gives an empty group, and decimal.Parse
        /// then throws.
        /// </summary>
        static decimal AddOnsTotal(string screen) =>
            decimal.Parse(Regex.Match(screen, "#rentarelTotalPrice TextView \"\\$([0-9.,]+)\"").Groups[1].Value, NumberStyles.Number, CultureInfo.InvariantCulture);

        /// <summary>The owner's phone on the seeded Ford's hood: RENTAREL, nickel and moderate (255), one oversize (25), aluminum add-on (25%).</summary>
        IsolatedPhone OnTheFordsHood(out string screen)
        {
            var phone = SignedIn();
            // Row 2 of the estimate list is the estimate opened, followed by its RENTAREL
            // operations.
            phone.Run("pick list 2", "wait", "tap rentarelOeprations", "wait");
            // Center 2 selects the hood. The returned screen is the operation as seeded, which the
            // first test asserts on.
            screen = phone.Run("tap RENTARELPanelSelection_Center 2", "wait");
            return phone;
        }

        [Fact]
        public void APanelIsPricedFromTheRateMatrix_ItsSizeSeverityAddOnsAndRI_AndTheEstimateTotalFollows()
        {
            using (var phone = OnTheFordsHood(out var screen))
            {
                Assert.Contains("1. [x] Aluminum panel | 25%", screen);
                // 255 matrix price + 25% aluminum add-on (63.75) + 25 oversize = 343.75.
                Assert.Contains(Price + "\"$343.75\"", screen);
                // The estimate charges the panel as it showed: its percentage add-on on the matrix price (255), not with the oversize.
                screen = phone.Run("tap repairoperation_done", "wait", "back", "wait");
                // The estimate's add-on total equals the price the panel showed.
                Assert.Contains("#rentarelTotalPrice TextView \"$343.75\"", screen);
                Assert.Contains("#totalRepairPrice TextView \"$886.76\"", screen);
                phone.Run("tap rentarelOeprations", "wait", "tap RENTARELPanelSelection_Center 2", "wait");
                // button1, Dime and the add-on untick each reprice the panel at once, without a
                // save.
                Assert.Contains(Price + "\"$168.75\"", phone.Run("tap button1", "wait"));
                Assert.Contains(Price + "\"$137.50\"", phone.Run("tap Dime", "wait"));
                // Unticking the 25% add-on drops the price by 22.50 (137.50 to 115.00), which is a
                // quarter of 90. So 90 of the 115.00 is the matrix price and 25 is the oversize.
                Assert.Contains(Price + "\"$115.00\"", phone.Run("tap rentarel_addons_ckitem 1", "wait"));
                screen = phone.Run("tap RiPartSelectViewCell_Check 1", "wait");
                Assert.Contains("1. [x] Hood panel | 2.5", screen);
                Assert.Contains(Price + "\"$277.50\"", screen);

                screen = phone.Run("tap repairoperation_done", "wait", "back", "wait");
                Assert.Contains("#totalLaborHours TextView \"6.50\"", screen);
                // Both the estimate's total and its list row follow the repriced panel.
                Assert.Contains("#totalRepairPrice TextView \"$815.05\"", screen);
                Assert.Contains("19 Ford F-150 | (10001) | Whitfield, Dana | Jordan Reyes | Spring Hail Event, North Lot | $815.05", phone.Run("back", "wait"));
            }
        }

        [Fact]
        public void CustomRIAndReplacementPartsAndASubletAddToThePanel()
        {
            using (var phone = OnTheFordsHood(out _))
            {
                phone.Run("tap repairoperation_addcustomri_button", "wait", "pick selectATemplate 2", "type name Grille", "type laborHours 1.5");
                var screen = phone.Run("menu Save", "wait");
                Assert.Contains("3. [x] Grille | 1.5", screen);
                // 1.5 hours at 65 adds 97.50: 343.75 + 97.50 = 441.25.
                Assert.Contains(Price + "\"$441.25\"", screen);

                phone.Run("tap repairoperation_addcustomrepl_button", "wait", "pick author 2", "type name Hood emblem", "type price 40", "type quantity 2");
                // The per-part cost is one part's price plus the body labor: 40 + 0.5 × 65 =
                // 72.50.
                Assert.Contains("#perPartCost TextView \"$72.50\"", phone.Run("type bodyLaborHours 0.5"));
                // The added part is saved with the panel, which closes it.
                Assert.Contains("[Select Panel]", phone.Run("menu Save", "wait"));
                // The panel has to be selected again because the save closed it.
                screen = phone.Run("tap RENTARELPanelSelection_Center 2", "wait");
                // The line counts both parts but the labor once: 2 × 40 + 32.50 = 112.50. The
                // panel becomes 441.25 + 112.50 = 553.75.
                Assert.Contains("1. [x] Selected | Hood emblem | $112.50", screen);
                Assert.Contains(Price + "\"$553.75\"", screen);

                phone.Run("tap repairoperation_subl_button", "wait", "type name Windshield trim", "type price 120", "tap laborHoursIncrease");
                screen = phone.Run("menu menu_save", "wait");
                // The sublet shows 120 plus 6.50 of labor, a tenth of an hour at 65, after one tap
                // of the increase.
                Assert.Contains("#repairoperation_subl_button Button \"$126.50\"", screen);
                // 553.75 + 126.50 = 680.25.
                Assert.Contains(Price + "\"$680.25\"", screen);

                // Glue pull ticked, then a new part saves the panel twice (its own save and its list's reload): the estimate's add-ons grow by its $35 once.
                var addOns = AddOnsTotal(phone.Run("tap repairoperation_done", "wait", "back", "wait"));
                phone.Run("tap rentarelOeprations", "wait", "tap RENTARELPanelSelection_Center 2", "wait", "tap rentarel_addons_ckitem 2", "tap repairoperation_addcustomrepl_button",
                    "wait", "pick author 2", "type name Hood clip", "type price 5", "type quantity 1", "menu Save", "wait");
                // The check compares against the total read before rather than a fixed figure, so
                // only the growth by 35 is tested.
                Assert.Equal(addOns + 35, AddOnsTotal(phone.Run("back", "wait")));

                // The minus buttons stop at zero: the insulator's R&I 0.3 hours after four taps, and the body and paint labor from 0.05.
                phone.Run("tap rentarelOeprations", "wait", "tap RENTARELPanelSelection_Center 2", "wait", "tap RiPartSelectViewCell_Check 3",
                    "tap \"RiPartSelectViewCell_Minus 3\"", "tap \"RiPartSelectViewCell_Minus 3\"", "tap \"RiPartSelectViewCell_Minus 3\"");
                Assert.Contains("3. [x] Hood insulator | 0 |", phone.Run("tap \"RiPartSelectViewCell_Minus 3\""));
                // Combination switches the operation type. Then the body and paint fields are set
                // to 0.05 and each minus button is tapped once, a step larger than what is left.
                screen = phone.Run("tap Combination", "type repairoperation_body_edittext 0.05", "tap repairoperation_body_minus_button",
                    "type repairoperation_paint_edittext 0.05", "tap repairoperation_paint_minus_button");
                Assert.Contains("#repairoperation_body_edittext EditText \"0\"", screen);
                Assert.Contains("#repairoperation_paint_edittext EditText \"0\"", screen);
            }
        }

        [Fact]
        public void TheEstimatesRates_RENTARELIsTaxedAsLabor()
        {
            using (var phone = SignedIn())
            {
                // The list row opens the estimate whose rates are changed.
                phone.Run("tap 19 Toyota Camry | (50003) | Sunrise Motors | Taylor Brooks | $259.80 | P", "wait");
                var screen = phone.Run("tap projectEstimateRates", "wait");
                Assert.Contains("#Rates_laborRate FloatLabeledEditText \"65\"", screen);
                Assert.Contains("#Rates_taxRate FloatLabeledEditText \"8.25\"", screen);
                // Raising the tax rate to 10 leaves the total at 259.80, so that rate reaches none
                // of this estimate's charges.
                phone.Run("type Rates_taxRate 10", "wait");
                Assert.Contains("#totalRepairPrice TextView \"$259.80\"", phone.Run("menu mainSaveBarButtonId", "wait"));
                // The rates screen reopens, showing its PM rate of 30, before the labor tax rate
                // is set to 10.
                Assert.Contains("#Rates_pmRate FloatLabeledEditText \"30\"", phone.Run("tap projectEstimateRates", "wait", "type Rates_laborTaxRate 10", "wait"));
                // Only the labor tax change moves the total, up 4.20 to 264.00, and the list row
                // below shows the same figure.
                Assert.Contains("#totalRepairPrice TextView \"$264.00\"", phone.Run("menu mainSaveBarButtonId", "wait"));
                Assert.Contains("19 Toyota Camry | (50003) | Sunrise Motors | Taylor Brooks | $264.00", phone.Run("back", "wait"));
            }
        }
    }
}
