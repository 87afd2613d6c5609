/*
 * Four invoice states numbered 1 to 4, with no zero member.
 */
namespace ValroNix.Models
{
    public enum InvoiceStatusType
    {
        Open = 1,
        Closed = 2,
        Voided = 3,
        Overdue = 4,
    }
}
