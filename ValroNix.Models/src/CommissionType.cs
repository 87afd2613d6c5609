/*
 * Lists two commission kinds; the other names reuse their values.
 */
namespace ValroNix.Models
{
    public enum CommissionType
    {
        Amount = 1,
        Panel = 2,
        Estimate = Amount,
        Tech = Amount,
        TechAmount = Amount,
        AdminAmount = Panel
    }
}
