namespace ValroNix.MobileCore.Enums
{
    /// <summary>
    /// Whether the payable list shows only open payables or all of them.
    /// </summary>
    public enum PayableDisplayStatus
    {
        ShowOpenPayables,
        ShowAllPayables,
        Open = ShowOpenPayables,
        All = ShowAllPayables
    }
}
