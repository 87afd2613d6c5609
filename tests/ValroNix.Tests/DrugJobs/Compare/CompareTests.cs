/*
 * Exercises the drug comparison list: adding and removing drugs from search, the eight-drug limit,
 * the comparison pages, and saving, loading, naming, replacing and editing groups. It also covers
 * the 25-group limit and the sample and saved comparisons. Each test gets a ComparePhone phone on
 * a fresh data folder with the seeded user signed in. Tests send |-separated command strings; Run
 * returns the last screen with \r removed, which is why expected lines are joined by \n. One test
 * writes rows straight into the user database before it acts.
 */
using System.Linq;
using ValroNix.Core.Data.Models.UserInfo.Db;
using Xunit;

namespace ValroNix.Tests.DrugJobs.Compare
{
    [Collection("Device")]
    public class CompareTests : ComparePhone
    {
        /// <summary>
        /// Ends with "type cellGroupName " so that the group name can be appended, followed by
        /// "|tap Save"; one test replaces that step with tap Save to save with no name.
        /// </summary>
        const string SaveAs = "menu Open/Save|answer Save This Comparison|type cellGroupName ";
        /// <summary>
        /// Answers both prompts to clear the current list, so a saved group has to be loaded back
        /// to be seen.
        /// </summary>
        const string StartNew = "menu Open/Save|answer Start New Comparison|answer Start New List";

        [Fact]
        public void EightDrugs_CanBeCompared_NotNine()
        {
            using (var phone = Start())
            {
                // Taps compare on nine results of "o"; the ninth tap brings up the eight-drug
                // limit dialog.
                var search = Run(phone, "tap Compare|tap + Add Drug|type srchDrugSummary o|wait" + string.Concat(Enumerable.Repeat("|tap compare", 9)));
                Assert.Contains("dialog: You can compare a maximum of 8 drugs at one time.", search);
                var list = Run(phone, "answer OK|back");
                // Only eight drugs are listed, the eighth being velanoxide, and volpexine is
                // absent.
                Assert.Contains("8. velanoxide — Zorvatil", list);
                Assert.DoesNotContain("volpexine", list);
            }
        }

        [Fact]
        public void TheSameDrugTappedAgain_IsTakenOff_NotListedTwice()
        {
            using (var phone = Start())
            {
                // After compare, the button reads "added"; tapping it again turns it back to
                // "compare".
                Assert.Contains("Button \"compare\"", Run(phone, "tap Compare|tap + Add Drug|type srchDrugSummary zorva|wait|tap compare|tap added"));
                // The second tap took the drug off, so the list is empty again.
                Assert.Contains("YOUR COMPARISON LIST IS EMPTY", Run(phone, "back"));
            }
        }

        [Fact]
        public void ComparisonView_ShowsEachDrugAsAPage()
        {
            using (var phone = Start())
            {
                // The comparison view shows one page for each drug, in list order.
                Assert.Contains("pages: *ostravine | fenoxirol | mirabazol", Run(phone, AddThree + "|tap Start Comparison|tap tipsImage"));
                // Tapping a page name opens that drug's summary inside ComparisonView.
                Assert.Contains("mirabazol (MainView > TrackingNavigationPage > ComparisonView > DrugSummaryView)", Run(phone, "tap mirabazol"));
            }
        }

        [Fact]
        public void SavedGroup_LoadsBack()
        {
            using (var phone = Start())
            {
                // Saves the three drugs as "My three", then starts a new list so the group must be
                // loaded back.
                Run(phone, AddThree + "|" + SaveAs + "My three|tap Save|" + StartNew);
                Assert.Contains("== My Comparisons\n    1. My three", Run(phone, "menu Open List"));
                // Picking the group brings its drugs back in the order they were added.
                Assert.Contains("1. ostravine — Dravesan\n    2. fenoxirol — Fenoxil\n    3. mirabazol", Run(phone, "pick lstCompareGroups 1"));
            }
        }

        [Fact]
        public void GroupSavedWithoutAName_IsNamedAfterItsFirstAndLastDrug()
        {
            using (var phone = Start())
            {
                // Saved with no name, the group is named "Group [first ... last]" after its first
                // and last drugs.
                Assert.Contains("1. Group [ostravine ... mirabazol]", Run(phone, AddThree + "|" + SaveAs.Replace("type cellGroupName ", "tap Save|") + StartNew + "|menu Open List"));
            }
        }

        [Fact]
        public void GroupSavedUnderAnExistingName_ReplacesThatGroup()
        {
            using (var phone = Start())
            {
                // Saves a three-drug group "Pair", starts a new list and adds velanoxide alone.
                Run(phone, AddThree + "|" + SaveAs + "Pair|tap Save|" + StartNew + "|tap + Add Drug|type srchDrugSummary zorva|wait|tap compare|back");
                // Leaves out "tap Compare|" because the compare screen is already open. "PAIR"
                // clashes with "Pair", so name matching ignores case.
                Assert.Contains("List name already exists.", Run(phone, AddThree.Replace("tap Compare|", "") + "|" + SaveAs + "PAIR|tap Save"));
                var groups = Run(phone, "answer OK|" + StartNew + "|menu Open List");
                // After OK, there is still exactly one Pair line, so the existing group was
                // replaced and no second one was added.
                Assert.Single(groups.Split('\n'), line => line.Contains(". Pair"));
                // The replaced group now holds the current list, which starts with velanoxide.
                Assert.Contains("1. velanoxide — Zorvatil", Run(phone, "pick lstCompareGroups 1"));
            }
        }

        [Fact]
        public void TwentyFiveGroups_RefuseAnother()
        {
            using (var phone = Start())
            {
                // Puts 25 groups straight into the user database, so the next save finds the limit
                // already reached.
                AddToUserData(Enumerable.Range(1, 25).Select(i => (object)new DbDrugCompareGroup { Name = "List " + i }).ToArray());
                // The limit message appears as soon as Save This Comparison is chosen, before any
                // name is typed.
                Assert.Contains("You can only save up to 25 comparison lists at a time.", Run(phone, AddThree + "|menu Open/Save|answer Save This Comparison"));
            }
        }

        [Fact]
        public void EditItems_MovesAndDeletesRows()
        {
            using (var phone = Start())
            {
                // Dragging row 1 to row 3 moves ostravine to the end and shifts the other two up.
                Assert.Contains("1. fenoxirol — Fenoxil\n    2. mirabazol — Quintera, Quintera XR\n    3. ostravine — Dravesan", Run(phone, AddThree + "|menu Edit|drag lstCompareItems 1 3"));
                // Holding row 2 and choosing Delete removes mirabazol; the Button line right after
                // row 2 shows the list now ends there.
                Assert.Contains("1. fenoxirol — Fenoxil\n    2. ostravine — Dravesan\n  Button", Run(phone, "hold lstCompareItems 2|answer Delete|menu Done"));
            }
        }

        [Fact]
        public void SampleGroups_AreOfferedAsPopularComparisons()
        {
            using (var phone = Start())
            {
                // With no saved groups, Open List offers the sample groups under Popular
                // Comparisons.
                Assert.Contains("== Popular Comparisons\n    1. Calcium pathway modulators\n    2. Velanoxide and trexolinate", Run(phone, "tap Compare|menu Open List"));
                Assert.Contains("1. velanoxide — Zorvatil\n    2. mirabazol", Run(phone, "pick lstCompareGroups 1"));
            }
        }

        [Fact]
        public void SavedComparisons_OpenDeleteAndDeleteAll()
        {
            using (var phone = Start())
            {
                Run(phone, "menu settings|tap Saved Comparisons");
                // Picking the second sample opens one page for each of its two drugs.
                Assert.Contains("pages: *velanoxide | trexolinate", Run(phone, "pick lstCompareGroups 2|tap tipsImage"));
                // Deleting row 1 removes the calcium group, and the remaining group moves up to
                // row 1.
                var left = Run(phone, "back|hold lstCompareGroups 1|answer Delete");
                Assert.DoesNotContain("Calcium pathway modulators", left);
                Assert.Contains("1. Velanoxide and trexolinate", left);
                Assert.Contains("There are no Saved Comparisons available.", Run(phone, "menu Delete All|answer Delete All"));
            }
        }
    }
}
