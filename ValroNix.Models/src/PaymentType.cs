/*
 * Four payment kinds numbered 1 to 4, with no zero member.
 */
namespace ValroNix.Models
{
    public enum PaymentType
    {
        Gross = 1,
        Net = 2,
        Cash = 3,
        CreditCard = 4
    }
}
