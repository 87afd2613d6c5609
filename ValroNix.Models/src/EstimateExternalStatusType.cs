/*
 * Estimate change kinds stored as a byte, with None at 0 and eight others.
 */
namespace ValroNix.Models
{
    public enum EstimateExternalStatusType : byte
    {
        None = 0,
        Updated = 1,
        Locked = 2,
        Invoiced = 3,
        TechAssigned = 4,
        Deleted = 5,
        Voided = 6,
        Notes = 7,
        Photos = 8
    }
}
