/*
 * A recent-or-saved entry that converts to its DbSavedItem database record.
 */
using ValroNix.Core.Data.Models.UserInfo.Db;

namespace ValroNix.Core.Data.Models.UserInfo.Interfaces
{
    public interface ISavedItem : IRecentOrSavedItem
    {
        DbSavedItem ToDb();
    }
}
