namespace ValroNix.Core.Utilities
{
    /// <summary>
    /// Message names sent through MessageSender (used by name).
    /// </summary>
    public enum MessageEnum
    {
        CompareGroupsChanged,
        CompareItemsReordered
    }
}
