/*
 * Models a row of the home page's Recent or My Saved list and turns it into its database row.
 * RecentItem gives a DbRecentItem and SavedItem a DbSavedItem, copying the same fields. The base
 * class reads ItemType to tell which kind of item the row stands for. For a drug summary, it also
 * picks the compare label by checking App.CompareItems.
 */
using System;
using System.Linq;
using ValroNix.Core.Config;
using ValroNix.Core.Data.Models.UserInfo.Db;
using ValroNix.Core.Data.Models.UserInfo.Interfaces;

namespace ValroNix.Core.Data.Models.UserInfo
{
    /// <summary>
    /// A row of the home page's Recent or My Saved list. Only drug summaries can be compared, so
    /// only they carry a compare text.
    /// </summary>
    public abstract class RecentOrSavedItem : IRecentOrSavedItem
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public RecentOrSavedItemType ItemType { get; set; }
        public string Heading { get; set; }
        public string SubHeading { get; set; }

        /// <summary>
        /// Recomputed on each read: App.CompareItems is searched for this ItemId every time, so the
        /// label follows the current compare list. Any other item type gets an empty string.
        /// </summary>
        public string SearchCompareText => !IsDrugSummary
            ? ""
            : App.CompareItems.Any(item => item.DrugSummaryId == ItemId) ? SearchResultsLabels.RemoveFromCompare : SearchResultsLabels.AddToCompare;

        public bool IsDrugSummary => ItemType == RecentOrSavedItemType.DrugSummary;
        public bool IsDrugClass => ItemType == RecentOrSavedItemType.DrugClass;
        public bool IsDrugLabel => ItemType == RecentOrSavedItemType.DrugLabel;
    }

    public class RecentItem : RecentOrSavedItem, IRecentItem
    {
        public DbRecentItem ToDb()
        {
            // Created is set to the current time on every conversion; the item has no Created
            // field of its own to carry over.
            return new DbRecentItem { Id = Id, ItemId = ItemId, ItemType = (int)ItemType, Heading = Heading, SubHeading = SubHeading, Created = DateTime.UtcNow };
        }
    }

    public class SavedItem : RecentOrSavedItem, ISavedItem
    {
        public DbSavedItem ToDb()
        {
            return new DbSavedItem { Id = Id, ItemId = ItemId, ItemType = (int)ItemType, Heading = Heading, SubHeading = SubHeading, Created = DateTime.UtcNow };
        }
    }
}
