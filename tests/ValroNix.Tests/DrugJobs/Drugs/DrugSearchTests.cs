/*
 * Drives drug search on a DrugsPhone phone with the seeded user signed in: opening a drug by
 * type-ahead, the order of mixed results for one query, and the drug list of a class. Run fails on
 * any command the screen cannot take. Results are matched by their numbered lines, with <HL>
 * marking the matched text.
 */
using System.Linq;
using Xunit;

namespace ValroNix.Tests.DrugJobs.Drugs
{
    [Collection("Device")]
    public class DrugSearchTests : DrugsPhone
    {
        [Fact]
        public void TypeAheadFindsADrug_AndTheOpenedDrugIsRecordedAsRecentlyViewed()
        {
            using (var phone = Start())
            {
                Assert.Contains("velanoxide (MainView > TrackingNavigationPage > DrugSummaryView)", OpenDrug(phone, "zorva"));
                // Back twice returns to Home, where the opened drug is listed first among recently
                // viewed drugs.
                Assert.Contains("1. velanoxide | Zorvatil | compare", Run(phone, "back", "back"));
            }
        }

        [Fact]
        public void Search_RanksGenericMatchesThenUnlinkedLabelsThenClasses()
        {
            using (var phone = Start())
            {
                // Each result marks the matched "ra" with <HL>.
                var screen = Run(phone, "tap Search", "type srchDrugSummary ra", "wait");
                // Generic drugs with a compare button come first, then the label match with no
                // compare button, then drug classes. Lines with an empty start returns every
                // trimmed line, and only the numbered ones are kept.
                Assert.Equal(new[]
                {
                    "1. mi<HL>ra</HL>bazol | Quinte<HL>ra</HL>, Quinte<HL>ra</HL> XR | compare",
                    "2. ost<HL>ra</HL>vine | D<HL>ra</HL>vesan | compare",
                    "3. teb<HL>ra</HL>zine cream | Solvanex",
                    "4. Neu<HL>ra</HL>l Receptor Agonists",
                    "5. Renal T<HL>ra</HL>nsport Inhibitors"
                }, Lines(screen, "").Where(l => char.IsDigit(l[0])));
                // Text that normalizes to the last search (here only the case differs) is not searched again, and the results stay shown.
                Assert.Contains("5. Renal T<HL>ra</HL>nsport Inhibitors", Run(phone, "type srchDrugSummary Ra", "wait"));
            }
        }

        [Fact]
        public void DrugClass_ListsItsDrugs_AndOpensOne()
        {
            using (var phone = Start())
            {
                var drugs = Run(phone, "tap Search", "type srchDrugSummary calcium", "wait", "pick lstResults 1");
                Assert.Contains("Calcium Pathway Modulators (MainView > TrackingNavigationPage > DrugClassView)", drugs);
                Assert.Contains("1. mirabazol | Quintera, Quintera XR | compare", drugs);
                Assert.Contains("2. velanoxide | Zorvatil | compare", drugs);
                // The back closes the summary tips shown the first time a drug opens, as OpenDrug
                // does.
                Assert.Contains("velanoxide (MainView > TrackingNavigationPage > DrugSummaryView)", Run(phone, "pick lstResults 2", "back"));
            }
        }
    }
}
