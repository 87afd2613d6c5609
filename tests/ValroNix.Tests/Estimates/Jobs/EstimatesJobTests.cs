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

        [Fact]
        public async Task SignInLoadsTheAccountAndCachesItsPlan_AWrongPasswordIsRefused()
        {
            var login = NewLogin(Owner, "demo1234");
            await login.LoginCommand.ExecuteAsyncTask();

            Assert.True(login.IsAuthenticated && !login.NeedsUserLogin);
            Assert.Equal("Demo Dent Co.", (await ValroNixRepository.Current.GetCurrentAccountAsync()).CompanyName);
            Assert.True(await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Quotes));
            Assert.Equal(100, await ValroNixRepository.Current.GetMonthlyEstimatesLimit());

            var refused = NewLogin(Owner, "wrong-password");
            var shown = new TaskCompletionSource<UserError>();
            using (UserError.RegisterHandler(error => { shown.TrySetResult(error); return Observable.Return(RecoveryOptionResult.CancelOperation); }))
            {
                refused.LoginCommand.Execute(null);
                Assert.Equal(Strings.Exception_LoginInformationIncorrect, (await shown.Task.WaitAsync(TimeSpan.FromSeconds(30))).ErrorCauseOrResolution);
            }
            Assert.False(refused.IsAuthenticated);
        }

        [Fact]
        public async Task ResetPasswordMailsATemporaryOne_TheAccountThenReportsIt()
        {
            var reset = new ResetPassword { EmailAddress = "sam.ortega@estimates.example " };
            Assert.True(reset.IsValid);

            Assert.True(await reset.ResetPasswordCommand.ExecuteAsyncTask());

            var mail = EstimatesApiServer.Program.Store.Mails.Last(m => m.Contains("sam.ortega@estimates.example"));
            await SignIn("sam.ortega@estimates.example", mail.Substring(mail.LastIndexOf(' ') + 1));
            Assert.Equal("TemporaryPassword", (await ValroNixRepository.Current.GetCurrentAccountAsync()).Status);
        }

        [Fact]
        public async Task CreateNewAccountSignsTheNewOwnerInOnTheFreePlan()
        {
            var account = new CreateNewAccount
            {
                FirstName = "Robin", LastName = "Hale", CompanyName = "Hale Hail Repair", EmailAddress = "robin@hale.example",
                ConfirmEmailAddress = "robin@hale.example", Password = "secret12", PasswordConfirm = "secret12", TermsAndConditionsAccepted = true
            };

            Assert.Equal(Tuple.Create(true, string.Empty), await account.CreateAccountCommand.ExecuteAsyncTask());

            var current = await ValroNixRepository.Current.GetCurrentAccountAsync();
            Assert.Equal(("robin@hale.example", "Free"), (current.UserEmail, current.SubscriptionPlan.Name));
            Assert.False(await ValroNixRepository.Current.GetSubscriptionAccess(SubscriptionAccess.Estimates));
        }

        static async Task<string[]> MenuTitles()
        {
            var menu = new PrimaryNavigationMenu();
            await menu.LoadCommand.ExecuteAsyncTask();
            return menu.Items.Select(item => item.Title).ToArray();
        }

        [Fact]
        public async Task NavigationMenuOffersWhatThePlanGrants()
        {
            await SignIn(Owner, "demo1234");
            Assert.Equal(new[] { "Contacts", "Estimates", "Import PDF", "Projects", "Accounting", "Quotes", "Assign Tech", "Feedback", "Settings", "About", "Logout" },
                await MenuTitles());

            await SignIn("lee.park@estimates.example", "lee12345");
            Assert.Equal(new[] { "Import PDF", "Feedback", "About", "Logout" }, await MenuTitles());
        }

        static List<EstimateListSummary> Shown(EstimateList list) => list.OpenEstimates.SelectMany(group => group.Items).ToList();

        [Fact]
        public async Task EstimateListPagesSearchesAndFilters()
        {
            await SignIn(Owner, "demo1234");
            for (var n = 0; n < 11; n++)
                await ValroNixRepository.Current.CreateEstimateFromVin($"2HGFC2F59MH5{n:D5}", null, null, CancellationToken.None);
            var list = new EstimateList(null);

            await list.LoadCommand.ExecuteAsyncTask();
            Assert.Equal(10, Shown(list).Count);
            await list.LoadMoreEstimatesCommand.ExecuteAsyncTask();
            await list.LoadMoreEstimatesCommand.ExecuteAsyncTask();
            Assert.Equal((12, true), (Shown(list).Count, list.NextPageLoaded));

            list.SearchBarFilter = "F-150";
            await list.LoadCommand.ExecuteAsyncTask();
            Assert.Equal(new[] { 1 }, Shown(list).Select(e => e.Id));

            list.SearchBarFilter = string.Empty;
            list.EstimateListFilter.Filter.IsFilteringRepairOrderStatus = true;
            list.EstimateListFilter.Filter.RepairOrderStatus = ROStatusType.Open;
            await list.LoadCommand.ExecuteAsyncTask();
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
            Assert.Equal(893.53.ToString("C2"), menu.FormattedTotalPriceWithTax);
        }
    }
}
