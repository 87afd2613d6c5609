/*
 * Kinds of recent or saved item, with Unknown as zero default.
 */
namespace ValroNix.Core.Data.Models.UserInfo
{
    public enum RecentOrSavedItemType
    {
        Unknown = 0,
        DrugSummary = 1,
        DrugClass = 2,
        DrugLabel = 3
    }
}
