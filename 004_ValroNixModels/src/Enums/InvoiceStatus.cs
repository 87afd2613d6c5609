namespace ValroNix.Models.Enums
{
    /// <summary>
    /// All = 0 acts as a filter value that matches any status.
    /// </summary>
    public enum InvoiceStatus
    {
        All = 0,
        Open = 1,
        Paid = 2,
    }
}
