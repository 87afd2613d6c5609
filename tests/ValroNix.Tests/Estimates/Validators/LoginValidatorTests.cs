/*
 * Sets the user name and password on a new login and reads IsValid. A missing user name or one
 * that is not an address fails, as does a missing or five-character password. An address with
 * spaces around it still passes.
 */
using ValroNix.MobileCore.ViewModels;
using ValroNix.Models;
using Xunit;

namespace ValroNix.Tests.Estimates.Validators
{
    /// <summary>The login form's rules, read through Login.IsValid as the login button is.</summary>
    public class LoginValidatorTests
    {
        [Theory]
        [InlineData(null, "secret1", false)]
        [InlineData("not-an-email", "secret1", false)]
        [InlineData("user@shop.example", null, false)]
        [InlineData("user@shop.example", "short", false)]
        [InlineData(" user@shop.example ", "secret1", true)]
        public void LoginIsValidFollowsTheRules(string userName, string password, bool expected)
        {
            var login = new Login(DevicePlatformType.Andrioid);

            login.LoginInformation.UserName = userName;
            login.LoginInformation.Password = password;

            Assert.Equal(expected, login.IsValid);
        }
    }
}
