namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// How a RENTAREL discount is given: as a percentage or as an amount of money.
    /// </summary>
    public enum RentarelDiscountType
    {
        Percentage,
        Money,
        Dollars = Money
    }
}
