/*
 * Drives the drug app on an isolated phone through text commands and checks the screen text each
 * command returns. Each test gets a fresh temporary data folder, which `Dispose` deletes
 * afterwards. Inside one test, a phone started a second time on the same folder sees what the
 * first start stored, as a relaunch of the app would.
 */
using System;
using System.IO;
using Xunit;

namespace ValroNix.Tests.Device
{
    /// <summary>
    /// Tests in this collection never run in parallel, because each `IsolatedPhone` changes and
    /// then restores the process-wide HOME variable.
    /// </summary>
    [CollectionDefinition("Device", DisableParallelization = true)]
    public class DeviceCollection
    {
    }

    /// <summary>The drug app started from its launcher on the device, driven by the device's commands.</summary>
    [Collection("Device")]
    public class DrugAppTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets its own unique folder
        /// name.
        /// </summary>
        readonly string _data = Path.Combine(Path.GetTempPath(), "valronix-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_data, true);

        /// <summary>
        /// Runs the sign-in flow from the launch screen and returns the screen shown after the
        /// final "Get Started" tap.
        /// </summary>
        static string SignIn(IsolatedPhone phone)
        {
            phone.Send("tap Sign In");
            phone.Send("type email demo@druginfo.example");
            phone.Send("type password demo1234");
            phone.Send("tap Sign In");
            return phone.Send("tap Get Started");
        }

        [Fact]
        public void StartsOnLaunchScreen_SignInReachesMainTabs_AndIsKeptForTheNextStart()
        {
            using (var phone = IsolatedPhone.Start("drugs", _data))
            {
                Assert.Contains("LaunchView", phone.Send("show"));
                Assert.Contains("tabs: *Home | Compare | Interactions | Pill ID | Notifications", SignIn(phone));
            }

            // A second start on the same data folder should skip the launch screen and land on the
            // main view, because the sign-in was stored.
            using (var phone = IsolatedPhone.Start("drugs", _data))
            {
                Assert.Contains("(MainView > TrackingNavigationPage > DrugSummaryLandingView)", phone.Send("show"));
            }
        }

        [Fact]
        public void FirstSyncBuildsTheDrugDatabase_AndASearchFindsASeededDrug()
        {
            using (var phone = IsolatedPhone.Start("drugs", _data))
            {
                SignIn(phone);
                // The first sync writes the database file under Documents in the phone's data
                // folder.
                Assert.True(File.Exists(Path.Combine(_data, "Documents", "ValroNixData.db3")));

                phone.Send("tap Search");
                phone.Send("type srchDrugSummary zorva");
                // "wait" returns the screen once pending work ends; the matched part of the drug
                // name is wrapped in HL markers.
                Assert.Contains("1. velanoxide | <HL>Zorva</HL>til", phone.Send("wait"));
            }
        }
    }
}
