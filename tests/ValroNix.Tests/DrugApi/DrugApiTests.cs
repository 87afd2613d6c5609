/*
 * Runs the clients against the drug API server, which the fixture starts once for all tests in the
 * class and stops afterwards. Tests either sign in with the demo account or deliberately skip or
 * break sign-in. They then check the error codes, tokens, database deltas and interaction results
 * the server sends back.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
using ValroNix.Api.ServiceContract.Portable.Clients;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;
using Xunit;

namespace ValroNix.Tests.DrugApi
{
    public sealed class DrugApiFixture : IDisposable
    {
        public DrugApiFixture()
        {
            // Port 0 lets the system pick a free port, and `Url` takes the first address the
            // server reports.
            Server = DrugApiServer.Program.Start("http://127.0.0.1:0");
            Url = Server.Urls.First();
        }

        public WebApplication Server { get; }

        public string Url { get; }

        /// <summary>
        /// `Dispose` cannot be async, so it blocks until the server has stopped.
        /// </summary>
        public void Dispose() => Server.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>005's clients, as 001 builds and calls them, against the drug API stand-in.</summary>
    public class DrugApiTests : IClassFixture<DrugApiFixture>
    {
        const string DemoUser = "demo@druginfo.example";
        readonly string _url;

        public DrugApiTests(DrugApiFixture fixture)
        {
            _url = fixture.Url;
        }

        /// <summary>
        /// Builds a client holding the demo credentials and fetches its token before any call is
        /// made.
        /// </summary>
        async Task<MobileMethods> SignedInMobileMethods()
        {
            var client = new MobileServiceClient(_url, DemoUser, "demo1234");
            await client.RefreshCredentials();
            return new MobileMethods(client);
        }

        [Fact]
        public async Task SignInThenUserInfo()
        {
            var client = new MobileServiceClient(_url);
            Assert.True(await client.Authenticate(DemoUser, "demo1234"));
            // A successful sign-in must leave a token that has not yet expired.
            Assert.True(client.TokenInfo.Expires > DateTime.UtcNow);

            var info = await new AccountMethods(client).FetchUserInfo();

            // A reply with no Message carries user data rather than an error.
            Assert.Null((string)info.SelectToken("Message"));
            Assert.Equal(DemoUser, (string)info.SelectToken("Email"));
            Assert.True((bool)info.SelectToken("PasswordConfirmed"));
        }

        [Fact]
        public async Task CallWithoutTokenIsUnauthorized()
        {
            // With no token, the reply carries error code 400 in its body while the HTTP status is
            // 401.
            var response = await new MobileMethods(new MobileServiceClient(_url)).GetDatabaseAsync(0);

            Assert.Equal(400, response.Error.Code);
            Assert.Equal(HttpStatusCode.Unauthorized, response.HttpStatusCode);
        }

        [Fact]
        public async Task DatabaseDeltaHoldsOnlyRowsChangedSinceTheVersion()
        {
            var mobile = await SignedInMobileMethods();

            // Version 0 asks for the whole database, and version 1 asks only for rows changed
            // after version 1.
            var all = await mobile.GetDatabaseAsync(0);
            var delta = await mobile.GetDatabaseAsync(1);

            Assert.Equal(0, all.Error.Code);
            Assert.Equal(2, all.Tables.tblVersion.VersionId);
            // `Enumerable.Range(101, 9)` is IDs 101 through 109, so the full copy must hold
            // exactly those nine drug summaries.
            Assert.Equal(Enumerable.Range(101, 9), all.Tables.tblDrugSummary.Select(d => d.DrugSummaryId).OrderBy(id => id));
            Assert.DoesNotContain(all.Tables.tblLinkDrugSummaryClass, link => link.Deleted);
            // Both replies report current version 2, but the delta holds only drugs 102 and 104.
            // It includes deleted link 3, which the full copy leaves out, and it has no section
            // lookup table at all, so that table reads as null.
            Assert.Equal(2, delta.Tables.tblVersion.VersionId);
            Assert.Equal(new[] { 102, 104 }, delta.Tables.tblDrugSummary.Select(d => d.DrugSummaryId));
            Assert.Contains(delta.Tables.tblLinkDrugSummaryClass, link => link.Deleted && link.LinkDrugSummaryClassId == 3);
            Assert.Equal(204, delta.Tables.tblLinkDrugSummaryDrugLabel.Single(link => link.DrugSummaryId == 104).DrugLabelId);
            Assert.Null(delta.Tables.tblLookupDrugSummarySection);
        }

        [Fact]
        public async Task InteractionCheckReturnsInteractionsAmongTheProducts()
        {
            var mobile = await SignedInMobileMethods();

            // The product search for the name returns two products, and the interaction check
            // takes product IDs joined by "|".
            var found = await mobile.GetGsddProductsAsync("quintera", 50);
            var result = await mobile.GetInteractionAsync("P1001|P1003|P1005");

            Assert.Equal(new[] { "P1003", "P1004" }, found.Products.Select(p => p.ProductId));
            // Severity IDs come back as strings, so they are sorted as text before they are
            // compared.
            Assert.Equal(new[] { "1", "2", "3" }, result.DrugDrugResults.Select(r => r.SeverityId).OrderBy(s => s));
            Assert.Equal("Quintera 5 mg capsule", result.DrugDrugResults.Single(r => r.SeverityId == "1").ProductAName);
        }

        [Fact]
        public async Task WrongPasswordGivesInvalidGrant()
        {
            var client = new MobileServiceClient(_url);

            // A wrong password makes `Authenticate` return false and leaves the client marked as
            // having invalid credentials.
            Assert.False(await client.Authenticate(DemoUser, "wrong"));
            Assert.True(client.HasInvalidCredentials());
        }

        [Fact]
        public async Task ForgotPasswordForUnknownEmailIsRefused()
        {
            // Password reset needs a signed-in admin client, so the admin token is fetched first.
            var admin = new MobileServiceClient(_url, "mobile.admin@api.example", "<admin-password>");
            await admin.RefreshCredentials();

            var reply = await new AdminMethods(admin).ResetPassword(new AdminRegisterBindingModel { Email = "nobody@druginfo.example" });

            // For an email the server does not know, the reply is something other than "OK" and
            // names that email.
            Assert.NotEqual("OK", reply);
            Assert.Contains("nobody@druginfo.example", reply);
        }
    }
}
