namespace ValroNix.Models
{
    /// <summary>
    /// Repair order status values start at 1.
    /// </summary>
    public enum ROStatusType
    {
        Active = 1,
        Inspection = 2,
        Accepted = 3,
        Rejected = 4
    }
}
