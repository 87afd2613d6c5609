/*
 * Builds the invoice editor around an invoice and runs its validator on the editor itself. It
 * checks the number and total rules at their edges: number 0 fails, a total just below zero fails,
 * and a total of zero passes.
 */
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.Models;
using Xunit;

namespace ValroNix.Tests.Estimates.Validators
{
    /// <summary>A new invoice needs a number and a total that is not negative.</summary>
    public class InvoiceValidatorTests
    {
        [Theory]
        [InlineData(0, 100.0, false)]
        [InlineData(12, -0.01, false)]
        [InlineData(12, 0.0, true)]
        public void EditNewInvoiceRules(int number, double totalPrice, bool expected)
        {
            var invoice = new Invoice { Number = number, TotalPrice = totalPrice };
            var editNewInvoice = new EditNewInvoice(invoice, new InvoiceModel(), false, false);

            Assert.Equal(expected, editNewInvoice.Validator.Validate(editNewInvoice).IsValid);
        }
    }
}
