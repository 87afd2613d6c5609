/*
 * Invoice states; All is 0, and Unpaid is another name for Open.
 */
namespace ValroNix.Models.Enums
{
    public enum InvoiceStatus
    {
        All = 0,
        Open = 1,
        Paid = 2,
        Unpaid = Open,
        Ongoing = 3,
        Closed = 4,
        Voided = 5,
    }
}
