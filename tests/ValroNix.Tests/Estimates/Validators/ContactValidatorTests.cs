using ValroNix.MobileCore.ViewModels.Contacts;
using Xunit;

namespace ValroNix.Tests.Estimates.Validators
{
    /// <summary>
    /// A contact needs a first and a last name; an estimate contact can be e-mailed only with a
    /// well-formed address.
    /// </summary>
    public class ContactValidatorTests
    {
        [Theory]
        [InlineData(null, "Doe", false)]
        [InlineData("Jane", " ", false)]
        [InlineData("Jane", "Doe", true)]
        public void ContactIsValidNeedsBothNames(string firstName, string lastName, bool expected)
        {
            var contact = new Contact { FirstName = firstName, LastName = lastName };

            Assert.Equal(expected, contact.IsValid);
        }

        [Theory]
        [InlineData(" ", false)]
        [InlineData("jane.shop.example", false)]
        [InlineData("jane@shop.example", true)]
        public void EstimateContactEmailMustBeAnAddress(string email, bool expected)
        {
            var selectable = new MobileCore.ViewModels.Estimates.SelectableContact(7);
            selectable.Contact.EmailAddress = email;

            Assert.Equal(expected, selectable.EmailIsValid);
        }
    }
}
