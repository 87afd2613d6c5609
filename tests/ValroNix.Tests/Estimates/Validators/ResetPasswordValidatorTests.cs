/*
 * Sets only the e-mail on a new reset form and reads IsValid; an empty string and a string without
 * an at sign both fail.
 */
using ValroNix.MobileCore.ViewModels;
using Xunit;

namespace ValroNix.Tests.Estimates.Validators
{
    /// <summary>The reset-password form accepts only an e-mail address.</summary>
    public class ResetPasswordValidatorTests
    {
        [Theory]
        [InlineData("", false)]
        [InlineData("user.shop.example", false)]
        [InlineData("user@shop.example", true)]
        public void ResetPasswordIsValidOnlyForAnEmailAddress(string email, bool expected)
        {
            var resetPassword = new ResetPassword { EmailAddress = email };

            Assert.Equal(expected, resetPassword.IsValid);
        }
    }
}
