/*
 * Checks the drug summary page: its sections and their order, sharing by email, copied text tagged
 * with drug and section, fetching section HTML that is still missing, and a section order that
 * carries across drugs. It also covers the full label for drugs with one label and with several.
 * Tests use DrugsPhone phones, and OpenDrug closes the first-time tips so the screen it returns is
 * the summary.
 */
using System.Linq;
using Xunit;

namespace ValroNix.Tests.DrugJobs.Drugs
{
    [Collection("Device")]
    public class DrugSummaryTests : DrugsPhone
    {
        [Fact]
        public void Summary_ShowsItsSections_SharesByEmail_AndTagsCopiedTextWithDrugAndSection()
        {
            using (var phone = Start())
            {
                var summary = OpenDrug(phone, "zorva");
                // The section headers are read in screen order, ending with a line that is just
                // "==".
                Assert.Equal(new[] { "== FULL LABEL INFORMATION", "== DOSING", "== WARNINGS", "== ADVERSE REACTIONS", "== DRUG INTERACTIONS",
                    "== DRUG INTERACTION CHECKER", "== PREGNANCY/LACTATION", "==" }, Lines(summary, "=="));
                Assert.Contains("2. <p><b>Adults:</b> 10 mg by mouth once daily", summary);

                var sent = Run(phone, "menu action", "answer Share this Summary");
                // Sharing sends an email intent whose subject names the drug; the body carries the
                // label id.
                Assert.Contains("sent: SEND message/rfc822 EMAIL= CC= SUBJECT=mobileRENTAREL: velanoxide TEXT=", sent);
                Assert.Contains("druglabelid=201", sent);

                // Row 2 is DOSING; copied text goes to the clipboard as drug, section and text,
                // separated by semicolons.
                Assert.Contains("clipboard: velanoxide; DOSING; 10 mg by mouth", Run(phone, "pick lvSectionList 2", "copy 10 mg by mouth"));
            }
        }

        [Fact]
        public void SectionHtmlStillMissing_IsFetchedWhenTheSummaryOpens()
        {
            // Signs in once for the full sync, then marks section 1011 as needing data with its
            // HTML cleared. The dosing text then shows only if it is fetched when the summary
            // opens.
            SignedInWithDatabase("update DrugSummarySection set NeedsData = 1, SectionHtml = null where DrugSummarySectionId = 1011");
            using (var phone = Start())
            {
                Assert.Contains("2. <p><b>Adults:</b> 10 mg by mouth once daily", OpenDrug(phone, "zorva"));
            }
        }

        [Fact]
        public void SectionOrder_ADraggedSectionMovesUpInEverySummary()
        {
            using (var phone = Start())
            {
                OpenDrug(phone, "zorva");
                // The sort list leaves out Full Label, so row 6 is PREGNANCY/LACTATION, and
                // dragging it to row 1 places it right after Full Label.
                Run(phone, "menu sort", "drag lstSections 6 1");
                Assert.Equal(new[] { "== FULL LABEL INFORMATION", "== PREGNANCY/LACTATION", "== DOSING" }, Lines(Run(phone, "back"), "==").Take(3));
                // The first "pella" result shows the same order, so the order applies to every
                // summary.
                Assert.Equal(new[] { "== FULL LABEL INFORMATION", "== PREGNANCY/LACTATION", "== DOSING" },
                    Lines(Run(phone, "back", "type srchDrugSummary pella", "wait", "pick lstResults 1"), "==").Take(3));
            }
        }

        [Fact]
        public void FullLabel_ListsTheLabelSections_AndShowsTheLabel()
        {
            using (var phone = Start())
            {
                OpenDrug(phone, "zorva");
                var sections = Run(phone, "pick lvSectionList 1");
                Assert.Contains("Zorvatil (MainView > TrackingNavigationPage > FullLabelListView)", sections);
                Assert.Equal(new[] { "1. INDICATIONS AND USAGE", "2. DOSAGE AND ADMINISTRATION", "3. WARNINGS AND PRECAUTIONS" },
                    Lines(sections, "").Where(l => char.IsDigit(l[0])));
                // \r is removed so that the heading and its text can be matched across a single
                // \n.
                var label = Run(phone, "pick LabelListView 2").Replace("\r", "");
                Assert.Contains("(MainView > TrackingNavigationPage > FullLabelChildView)", label);
                Assert.Contains("DOSAGE AND ADMINISTRATION\nTake one 10 mg tablet daily.", label);
            }
        }

        [Fact]
        public void FullLabel_OfADrugWithSeveralLabels_LetsTheUserPickOne()
        {
            using (var phone = Start())
            {
                OpenDrug(phone, "mira");
                var labels = Run(phone, "pick lvSectionList 1");
                Assert.Contains("1. Quintera — Harbor Peak Pharma", labels);
                Assert.Contains("2. Quintera XR — Harbor Peak Pharma", labels);
                // Picking the second label opens the full label list for Quintera XR.
                Assert.Contains("Quintera XR (MainView > TrackingNavigationPage > FullLabelListView)", Run(phone, "pick MultiLabelListView 2"));
            }
        }
    }
}
