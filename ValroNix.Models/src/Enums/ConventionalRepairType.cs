/*
 * The two kinds of conventional repair; Body is 0, the default.
 */
namespace ValroNix.Models.Enums
{
    public enum ConventionalRepairType
    {
        Body = 0,
        Paint = 1,
    }
}
