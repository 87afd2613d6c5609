/*
 * Character counts that the validators check input against: a minimum for passwords, and lengths
 * for vehicle years and card expiry fields.
 */
namespace ValroNix.MobileCore.Constants
{
    /// <summary>
    /// Lengths the validators require.
    /// </summary>
    public static class Validation
    {
        public const int PasswordMinimumLength = 6;
        public const int VehicleYearLength = 4;
        public const int CreditCardExpirationMonthLength = 2;
        public const int CreditCardExpirationYearLength = 4;
    }
}
