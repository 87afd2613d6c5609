/*
 * Signs in through the login view model, then drives the estimate list and an estimate's menu the
 * way their screens do. The list test creates eleven estimates by VIN before loading. It then
 * reads the flattened groups after paging, after a search and after a status filter. The menu test
 * loads estimate 1 and reads its title, note count and priced total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ValroNix.MobileCore;
using ValroNix.MobileCore.Constants;
using ValroNix.MobileCore.Values;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.CreateNewAccount;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models;
using ValroNix.Models.Enums;
using Xunit;

namespace ValroNix.Tests.Estimates.Jobs
{
    /// <summary>
    /// The estimates app's first jobs, each through its view model as its screen binds it (bound properties set, the
    /// button's command run, what the screen shows read back), against the server stand-in.
    /// </summary>
    [Collection(EstimatesServer.Collection)]
    public class EstimatesJobTests
    {
        const string Owner = "demo@estimates.example";

        static Login NewLogin(string userName, string password)
        {
            var login = new Login(DevicePlatformType.Andrioid);
            login.LoginInformation.UserName = userName;
            login.LoginInformation.Password = password;
            return login;
        }

        static async Task SignIn(string userName, string password)
        {
            var login = NewLogin(userName, password);
            await login.LoginCommand.ExecuteAsyncTask();
            Assert.True(login.IsAuthenticated);
        }

        /// <summary>
        /// Flattens the grouped open estimates into the rows the screen lists, in order.
        /// </summary>
        static List<EstimateListSummary> Shown(EstimateList list) => list.OpenEstimates.SelectMany(group => group.Items).ToList();

        [Fact]
        public async Task EstimateListPagesSearchesAndFilters()
        {
            await SignIn(Owner, "demo1234");
            // The D5 format pads n to five digits after twelve fixed characters, so n = 3 ends the
            // VIN in 00003 and makes it 17 characters long.
            for (var n = 0; n < 11; n++)
                await ValroNixRepository.Current.CreateEstimateFromVin($"2HGFC2F59MH5{n:D5}", null, null, CancellationToken.None);
            var list = new EstimateList(null);

            await list.LoadCommand.ExecuteAsyncTask();
            Assert.Equal(10, Shown(list).Count);
            await list.LoadMoreEstimatesCommand.ExecuteAsyncTask();
            await list.LoadMoreEstimatesCommand.ExecuteAsyncTask();
            // Each load-more appends the next page; after two of them, 14 rows show and
            // NextPageLoaded is set.
            Assert.Equal((14, true), (Shown(list).Count, list.NextPageLoaded));

            list.SearchBarFilter = "F-150";
            await list.LoadCommand.ExecuteAsyncTask();
            Assert.Equal(new[] { 1 }, Shown(list).Select(e => e.Id));

            list.SearchBarFilter = string.Empty;
            list.EstimateListFilter.Filter.IsFilteringRepairOrderStatus = true;
            list.EstimateListFilter.Filter.RepairOrderStatus = ROStatusType.Open;
            await list.LoadCommand.ExecuteAsyncTask();
            // Reset is static and runs before the assert, so the status filter is cleared for
            // later tests even when the assert fails.
            EstimateListFilter.Reset();
            Assert.Equal(new[] { 1 }, Shown(list).Select(e => e.Id));
        }

        [Fact]
        public async Task OpeningAnEstimateShowsItsVehicleCountsAndTotal()
        {
            await SignIn(Owner, "demo1234");
            var menu = new EstimatesMenu(1, null, null);

            Assert.True(await menu.GetEstimateInformationCommand.ExecuteAsyncTask());

            Assert.Equal("19 Ford F-150", menu.Title);
            Assert.Equal($"{Strings.EstimatesMenu_Notes} (1)", menu.NoteCountFormatted);
            // C2 formats with the current culture, as the expected string does, so the comparison
            // holds in any culture.
            Assert.Equal(886.76.ToString("C2"), menu.FormattedTotalPriceWithTax);
        }
    }
}
