/*
 * Repair order states numbered 1 to 11; there is no zero member, so a default value names no
 * state.
 */
namespace ValroNix.Models
{
    public enum ROStatusType
    {
        Active = 1,
        Inspection = 2,
        Accepted = 3,
        Rejected = 4,
        Open = 5,
        ALS = 6,
        Pending = 7,
        Committed = 8,
        Fin_Rev_Pending = 9,
        Finalized = 10,
        Completed = 11
    }
}
