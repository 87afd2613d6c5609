/*
 * Checks saving drugs from a summary's action menu, where saved drugs are listed on Home and in
 * Settings, deleting them, the 50-drug limit, and clearing recently viewed drugs. Each test uses
 * ComparePhone's signed-in phone on a fresh data folder; Save is appended to OpenVelanoxide, which
 * searches "zorva" and opens the first result.
 */
using System.Linq;
using ValroNix.Core.Data.Models.UserInfo.Db;
using Xunit;

namespace ValroNix.Tests.DrugJobs.Compare
{
    [Collection("Device")]
    public class SavedDrugsTests : ComparePhone
    {
        const string Save = "menu action|answer Save this Drug";

        [Fact]
        public void SavedDrug_IsListedOnHome_AndInSettings()
        {
            using (var phone = Start())
            {
                // The two backs after saving return to Home.
                Run(phone, OpenVelanoxide + "|" + Save + "|back|back");
                var home = Run(phone, "tap My Saved Drugs");
                Assert.Contains("1. velanoxide | Zorvatil", home);
                Assert.DoesNotContain("There are no Saved Drugs available.", home);
                Assert.Contains("1. velanoxide — Zorvatil", Run(phone, "menu settings|tap Saved Drugs"));
            }
        }

        [Fact]
        public void SavedDrugs_DeleteOne_ThenDeleteAll()
        {
            using (var phone = Start())
            {
                // Saves velanoxide, backs out to search, opens the first "mira" result and saves
                // it, then opens Saved Drugs in Settings.
                Run(phone, OpenVelanoxide + "|" + Save + "|back|type srchDrugSummary mira|wait|pick lstResults 1|" + Save + "|back|back|menu settings|tap Saved Drugs");
                // Row 1 is mirabazol here, and deleting it leaves only velanoxide.
                var left = Run(phone, "hold lstDrugs 1|answer Delete");
                Assert.Contains("1. velanoxide — Zorvatil", left);
                Assert.DoesNotContain("mirabazol", left);
                Assert.Contains("There are no Saved Drugs available.", Run(phone, "menu Delete All|answer Delete All"));
            }
        }

        [Fact]
        public void FiftySavedDrugs_RefuseAnother()
        {
            using (var phone = Start())
            {
                // Fifty rows with ids 1 to 50 are written straight into the user database, so
                // saving one more hits the limit.
                AddToUserData(Enumerable.Range(1, 50).Select(id => (object)new DbSavedDrugSummary { DrugSummaryId = id }).ToArray());
                Assert.Contains("You have reached the maximum of 50 drugs in My Saved Drugs.", Run(phone, OpenVelanoxide + "|" + Save));
            }
        }

        [Fact]
        public void ClearRecentlyViewed_EmptiesTheRecentList()
        {
            using (var phone = Start())
            {
                // Opening a drug records it on Home's recently viewed list.
                Assert.Contains("1. velanoxide | Zorvatil", Run(phone, OpenVelanoxide + "|back|back"));
                var home = Run(phone, "menu settings|tap Clear Recently Viewed Drugs|answer Clear All|back");
                // Once the list is cleared, Home shows its empty-state text in place of the drug.
                Assert.Contains("Browse the RENTAREL database of drug information above.", home);
                Assert.DoesNotContain("velanoxide", home);
            }
        }
    }
}
