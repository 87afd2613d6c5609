/*
 * Checks settings pages and shown-once tips on a device phone. xUnit makes a new test-class
 * instance for each test, so the two starts inside one test share that instance's data folder.
 * That is how a switch turned off, or tips already seen, can be found again on the second start.
 * Start repeats sign-in only if the launch screen shows again.
 */
using Xunit;

namespace ValroNix.Tests.DrugJobs.Tools
{
    [Collection("Device")]
    public class SettingsTests : ToolsPhone
    {
        [Fact]
        public void UpdatesOverCellular_TurnedOff_IsKeptForTheNextStart()
        {
            using (var phone = Start())
            {
                Assert.Contains("#UpdateOverCellular Switch on", Run(phone, "menu settings", "tap Data Settings"));
                var off = Run(phone, "tap UpdateOverCellular");
                Assert.Contains("#UpdateOverCellular Switch off", off);
                Assert.Contains("Data updates will be delivered only if you are on a Wifi connection.", off);
            }
            using (var phone = Start())
            {
                Assert.Contains("#UpdateOverCellular Switch off", Run(phone, "menu settings", "tap Data Settings"));
            }
        }

        /// <summary>
        /// Each page is opened from the settings menu and then read with "show". Contact Us instead
        /// has its e-mail button tapped, and the request the phone sent out is checked.
        /// </summary>
        [Theory]
        [InlineData("About Us", "show", "#aboutus WebView \"Trusted by generations of healthcare providers")]
        [InlineData("Contact Us", "tap Email Us", "sent: VIEW mailto:support@company.example")]
        [InlineData("Terms of Use", "show", "#webview WebView \"Terms of Use\nThis sample app shows made-up drug information")]
        [InlineData("Privacy Policy", "show", "#webview WebView \"Privacy Policy\nThe sample service keeps account details")]
        public void SettingsPage_ShowsItsText(string page, string then, string expected)
        {
            using (var phone = Start())
            {
                Assert.Contains(expected, Run(phone, "menu settings", "tap " + page, then).Replace("\r", ""));
            }
        }

        [Fact]
        public void TipsAreShownOnce_AndTheNotificationsTabOpens()
        {
            using (var phone = Start())
            {
                Assert.Contains("(DrugSummaryTipsView)", Run(phone, "tap Search", "type srchDrugSummary zorva", "pick lstResults 1"));
                // Dismisses the summary's tips, then picks drugs from a new search and starts
                // their comparison.
                Run(phone, "tap tipsImage", "back", "type srchDrugSummary a", "tap compare", "tap compare", "tap Compare");
                Assert.Contains("(ComparisonTipsView)", Run(phone, "tap Start Comparison"));
                // Once its tips are dismissed, starting the comparison again opens the drug
                // summary directly, as the view path shows.
                Assert.Contains("(MainView > TrackingNavigationPage > ComparisonView > DrugSummaryView)", Run(phone, "tap tipsImage", "back", "tap Start Comparison"));
                Assert.Contains("Notifications (MainView > TrackingNavigationPage > MessagesView)", Run(phone, "tap Notifications"));
            }
            using (var phone = Start())
            {
                // On the second start the summary opens with no tips view in its path, so tips
                // already seen are remembered across starts.
                Assert.Contains("velanoxide (MainView > TrackingNavigationPage > DrugSummaryView)", Run(phone, "tap Search", "type srchDrugSummary zorva", "pick lstResults 1"));
            }
        }
    }
}
