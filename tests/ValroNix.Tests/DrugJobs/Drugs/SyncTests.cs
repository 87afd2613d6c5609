/*
 * Checks how the phone's drug database is kept in step with the server: a full sync into an empty
 * database, the daily sync of changes when the main view appears, Check for Updates in Settings,
 * and a rebuild after upgrading from an app before 1.0.7.0. It also checks that legal text arrives
 * before the create-account page. Most tests sign in once through SignedInWithDatabase, make the
 * DatabaseVersion row and drug tables look older, then start a phone on the same data folder and
 * check search results.
 */
using ValroNix.Tests.Device;
using Xunit;

namespace ValroNix.Tests.DrugJobs.Drugs
{
    /// <summary>The drug database kept in step with the server: full from version 0, else the changes since the stored version.</summary>
    [Collection("Device")]
    public class SyncTests : DrugsPhone
    {
        /// <summary>
        /// Sets the last local update far in the past, so the daily sync counts a day as having
        /// passed and runs.
        /// </summary>
        const string LongAgo = "update DatabaseVersion set LocalLastUpdatedUtc = '2000-01-01T00:00:00.000'";

        [Fact]
        public void FirstTimeSetup_AnEmptyDatabaseIsFilledByAFullSync()
        {
            // With the drug tables emptied and version 0, tapping Search leads to first-time setup
            // instead of search.
            SignedInWithDatabase("delete from DrugSummary", "delete from DrugSummaryGeneric", "update DatabaseVersion set VersionId = 0");
            using (var phone = Start())
            {
                Assert.Contains("(FirstTimeAppSetupView)", Run(phone, "tap Search"));
                // CheckUpdate runs the full sync and returns to the Home tab.
                Assert.Contains("tabs: *Home", Run(phone, "tap CheckUpdate"));
                Assert.Contains("1. velanoxide | <HL>Zorva</HL>til", Run(phone, "tap Search", "type srchDrugSummary zorva", "wait"));
            }
        }

        [Fact]
        public void DailySync_WhenTheMainViewAppears_AppliesTheChangesSinceTheStoredVersion()
        {
            // As at version 1: no ostravine yet, trexolinate still in the calcium class (a link version 2 deletes).
            SignedInWithDatabase(LongAgo, "update DatabaseVersion set VersionId = 1", "delete from DrugSummary where DrugSummaryId = 104",
                "delete from DrugSummaryGeneric where DrugSummaryId = 104", "insert or replace into LinkDrugSummaryClass values (3, 103, 11)");
            using (var phone = Start())
            {
                // The wait lets the daily sync finish before the search for the restored
                // ostravine.
                Assert.Contains("1. <HL>ostra</HL>vine | Dravesan", Run(phone, "wait", "tap Search", "type srchDrugSummary ostra", "wait"));
                var drugs = Run(phone, "type srchDrugSummary calcium", "wait", "pick lstResults 1");
                // Velanoxide comes second and trexolinate is gone, so the link deleted at version
                // 2 was removed.
                Assert.Contains("2. velanoxide | Zorvatil", drugs);
                Assert.DoesNotContain("trexolinate", drugs);
            }
        }

        [Fact]
        public void CheckForUpdates_InSettings_BringsTheDatabaseUpToDate_WhichTheDailySyncLeavesForTheDay()
        {
            // LongAgo is left out, so the stored last update stays recent and the daily sync
            // skips, which keeps ostravine missing.
            SignedInWithDatabase("update DatabaseVersion set VersionId = 1", "delete from DrugSummary where DrugSummaryId = 104");
            using (var phone = Start())
            {
                Assert.Contains("No results found.", Run(phone, "wait", "tap Search", "type srchDrugSummary ostra", "wait"));
                // Check for Updates brings the version up to 2, as the v:2 shown in Settings
                // reports.
                Assert.Contains(" v:2 a:1.0.7.0", Run(phone, "back", "menu settings", "tap checkforupdates", "wait"));
                Assert.Contains("1. <HL>ostra</HL>vine | Dravesan", Run(phone, "back", "tap Search", "type srchDrugSummary ostra", "wait"));
            }
        }

        [Fact]
        public void UpgradeFromAnAppBefore107_RebuildsTheDatabaseWithAFullSync()
        {
            SignedInWithDatabase("update DatabaseVersion set AppVersion = '1.0.6.0'");
            using (var phone = Start())
            {
                Assert.Contains("1. velanoxide | <HL>Zorva</HL>til", Run(phone, "wait", "tap Search", "type srchDrugSummary zorva", "wait"));
            }
            // After the rebuild, the stored AppVersion is 1.0.7.0.
            Assert.Equal("1.0.7.0", Database(db => db.ExecuteScalar<string>("select AppVersion from DatabaseVersion")));
        }

        [Fact]
        public void LegalText_IsSyncedBeforeTheCreateAccountPageOpens()
        {
            // Starts without signing in, straight on the launch screen.
            using (var phone = IsolatedPhone.Start("drugs", Data))
            {
                Assert.Contains("(TrackingNavigationPage > CreateAccount)", phone.Send("tap Create an Account"));
            }
            // Opening the create-account page stored both legal texts under the codes
            // PrivacyPolicy and TermsOfUse.
            Assert.Equal(new[] { "PrivacyPolicy", "TermsOfUse" }, Database(db => db.QueryScalars<string>("select Code from LegalTextLookUp order by Code")));
        }
    }
}
