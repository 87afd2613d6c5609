/*
 * Shared shape of recent and saved list entries: ids, item type, display texts and kind flags.
 * Recent entries add conversion to their DbRecentItem database record, and ISavedItem does the
 * same for saved entries.
 */
using ValroNix.Core.Data.Models.UserInfo.Db;

namespace ValroNix.Core.Data.Models.UserInfo.Interfaces
{
    public interface IRecentItem : IRecentOrSavedItem
    {
        DbRecentItem ToDb();
    }

    public interface IRecentOrSavedItem
    {
        int Id { get; }
        int ItemId { get; }
        RecentOrSavedItemType ItemType { get; }

        string Heading { get; }
        string SubHeading { get; }
        string SearchCompareText { get; }

        bool IsDrugSummary { get; }
        bool IsDrugClass { get; }
        bool IsDrugLabel { get; }
    }
}
