namespace ValroNix.Models.Enums
{
    /// <summary>
    /// Values are not contiguous; Free is 7 and MileRo is 8.
    /// </summary>
    public enum SubscriptionPlanTypes
    {
        Basic = 1,
        Pro = 2,
        Enterprise = 3,
        Free = 7,
        MileRo = 8
    }
}
