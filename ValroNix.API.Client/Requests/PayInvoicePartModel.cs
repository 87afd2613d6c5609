/*
 * Carries the amount of a part payment and an interest-charge flag.
 */
namespace ValroNix.API.Client.Requests
{
    public class PayInvoicePartModel
    {
        public decimal Amount { get; set; }
        public bool AddInterestCharge { get; set; }
    }
}
