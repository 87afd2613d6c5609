namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// The part kinds offered when a RENTAREL price is compared with replacing the panel.
    /// </summary>
    public enum ComparePartType
    {
        OEM,
        Aftermarket,
        Recycled
    }
}
