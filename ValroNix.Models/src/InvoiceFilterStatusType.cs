/*
 * Four invoice filter choices; Sold is 0, so it is the default.
 */
namespace ValroNix.Models
{
    public enum InvoiceFilterStatusType
    {
        Sold = 0,
        Unsold = 1,
        Paid = 2,
        Unpaid = 3,
    }
}
