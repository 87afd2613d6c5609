/*
 * Keeps one signed-in user's local SQLite data and wraps that user's account web-service calls.
 * The local data covers saved drugs, recent items, drug-summary section order, drug compare groups
 * and items, and app features. The connection is opened lazily from the login info in
 * App.LoginPreference. Most data methods first call EnsureConnectionIsInitialized, then take
 * LockerSlim, check Connection again and run their query. The remap methods rewrite stored drug
 * ids through (old id, new id) tuples. The sign-in and registration methods store a new
 * UserInfoModel and reopen the connection so that the database named in that info is used. Changes
 * are announced through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValroNix.Core.Config;
using ValroNix.Core.Data.DataAccess.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Core.Data.Models.UserInfo;
using ValroNix.Core.Data.Models.UserInfo.Db;
using ValroNix.Core.Data.Models.UserInfo.Interfaces;
using ValroNix.Core.Utilities;
using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
using ValroNix.Api.ServiceContract.Portable.Clients;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;
using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;
using Xamarin.Forms;
using AccountMethods = ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods.AccountMethods;
using AdminMethods = ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods.AdminMethods;

namespace ValroNix.Core.Data.DataAccess.UserInfo
{
    /// <summary>
    /// Connection and LockerSlim are inherited rather than declared here. Every method that takes
    /// LockerSlim must first call EnsureConnectionIsInitialized, because opening the connection
    /// waits on the same lock.
    /// </summary>
    public class UserDataAccess : BaseDataAccess
    {
        /// <summary>
        /// Starts as null and is set once, in the constructor. AuthenticateAsync and the TokenInfo
        /// read in it depend on this instance.
        /// </summary>
        public MobileServiceClient Client { get; } = null;

        /// <summary>
        /// Both wrappers are built on the same client the constructor receives, so they share its
        /// credentials and token state.
        /// </summary>
        public AccountMethods AccountMethods { get; }
        public AdminMethods AdminMethods { get; }

        /// <summary>
        /// These helper objects receive this instance instead of the client, so their storage goes
        /// through the methods below.
        /// </summary>
        public AppFeatureMethods AppFeatureMethods { get; private set; }
        public CompareMethods CompareMethods { get; }

        public UserDataAccess(MobileServiceClient client)
        {
            Client = client;

            AccountMethods = new AccountMethods(client);
            AdminMethods = new AdminMethods(client);

            AppFeatureMethods = new AppFeatureMethods(this);
            CompareMethods = new CompareMethods(this);
        }

        /// <summary>
        /// This is the public entry point for opening the connection. It does nothing when a
        /// connection already exists or when nobody is logged in.
        /// </summary>
        public async Task InitializeConnection()
        {
            await SetConnectionAsync();
        }

        /// <summary>
        /// Opens the connection using double-checked locking. The first null test avoids the lock
        /// on the common path. The second test, under the lock, stops two callers that waited at
        /// the same time from both opening it. This method is not re-entrant, so it must never be
        /// called while LockerSlim is held.
        /// </summary>
        private async Task SetConnectionAsync()
        {
            if (Connection != null)
            {
                return;
            }

            // With no stored user info there is no database name, so Connection stays null.
            // EnsureConnectionIsInitialized then reports false.
            var info = App.LoginPreference.GetUserInfo();

            if (info == null)
            {
                return;
            }

            await LockerSlim.WaitAsync();

            try
            {
                // Another caller may have opened the connection while this one waited on the lock.
                // Returning here still passes through the finally block and releases the lock.
                if (Connection != null)
                {
                    return;
                }

                // Set the connection to the client's db
                // If we don't have the cached connection migrate the most recent file to new db format and save the cached connection
                if (!SQLiteConnectionHelper.CachedConnectionFound(info.UserDbName))
                {
                    SQLiteConnectionHelper.MigrateMostRecentConnectionfile("ValroNixUserInfo*.db3", info.UserDbName);
                }

                Connection = SQLiteConnectionHelper.GetConnection(info.UserDbName, false);

                // If no connection comes back, Connection stays null. Every public method then
                // treats the store as unavailable and returns its empty result.
                if (Connection == null)
                {
                    return;
                }

                // The tables are created each time the connection opens. This lets a newly
                // migrated or newly created user database serve every query below.
                await Connection.CreateTableIfNotExistsAsync<DbSavedDrugSummary>();
                await Connection.CreateTableIfNotExistsAsync<DbRecentDrugSummary>();
                await Connection.CreateTableIfNotExistsAsync<DbDrugSummarySectionOrder>();
                await Connection.CreateTableIfNotExistsAsync<DbDrugCompareGroup>();
                await Connection.CreateTableIfNotExistsAsync<DbDrugCompareItem>();
                await Connection.CreateTableIfNotExistsAsync<DbAppFeature>();
                await Connection.CreateTableIfNotExistsAsync<DbRecentItem>();
                await Connection.CreateTableIfNotExistsAsync<DbSavedItem>();
            }
            finally
            {
                // The release is in finally so that the early returns and any failure in migration
                // or table creation also free the lock.
                LockerSlim.Release();
            }
        }

        // This shouldn't be used unless we're forcing the 'user' db to close and re-open. This is
        // Used in the updater and when logging the user in.
        public async void ResetConnection()
        {
            // Lock
            await LockerSlim.WaitAsync();
            // The lock is released before SetConnectionAsync runs, because that method waits on
            // the same lock. Because this method returns void, callers cannot await the reconnect
            // or see its exceptions. ResetConnectionAsync does the same steps and can be awaited.
            try
            {
                // Set connection to null so we're forced to re-connect
                Connection = null;
            }
            finally
            {
                // Unlock
                LockerSlim.Release();
            }

            // Re-Connect
            await SetConnectionAsync();
        }

        /// <summary>
        /// Closes the user db connection and re-opens it before continuing
        /// </summary>
        /// <returns></returns>
        public async Task ResetConnectionAsync()
        {
            // Lock
            await LockerSlim.WaitAsync();
            // Clearing Connection under the lock makes sure no method that holds the lock sees the
            // connection disappear partway through. The reconnect then happens after release for
            // the same reason as in ResetConnection.
            try
            {
                // Set connection to null so we're forced to re-connect
                Connection = null;
            }
            finally
            {
                // Unlock
                LockerSlim.Release();
            }

            // Re-Connect
            await SetConnectionAsync();
        }

        /// <summary>
        /// Returns true only when a user is logged in and a connection exists or could be opened.
        /// </summary>
        public override async Task<bool> EnsureConnectionIsInitialized()
        {
            // The login check runs even when Connection is already set. After logout this method
            // returns false, and every data method returns its empty value, even if an old
            // connection object remains.
            if (App.LoginPreference.GetUserInfo() == null)
            {
                return false;
            }

            // If the connection is not set try to set it
            await SetConnectionAsync();

            // If it's still not set this is a no go.!
            return Connection != null;
        }

        /// <summary>
        /// An empty name, no login or no connection all give null, the same result as a feature
        /// that is not found.
        /// </summary>
        public async Task<DbAppFeature> GetAppFeatureByNameAsync(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return null;
            }

            await LockerSlim.WaitAsync();

            try
            {
                // This is checked again under the lock because ResetConnection can set Connection
                // to null between the ensure call and getting the lock. The same guard appears in
                // the other locked methods.
                if (Connection == null)
                {
                    return null;
                }

                return await Connection.Table<DbAppFeature>().Where(row => row.Name == name).FirstOrDefaultAsync();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Returns the row count reported by the insert-or-replace, or 0 when nothing could be
        /// written because no connection is available.
        /// </summary>
        public async Task<int> SaveAppFeatureAsync(DbAppFeature dbAppFeature)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return 0;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return 0;
                }

                return await Connection.InsertOrReplaceAsync(dbAppFeature);
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Returns an empty sequence when not logged in. Otherwise it returns the newest recent
        /// items, at most AppSettings.RecentItemsLimit of them.
        /// </summary>
        public async Task<IEnumerable<IRecentItem>> GetRecentItemsAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return Enumerable.Empty<IRecentItem>();
            }

            return await GetRecentItemsFromDatabaseAsync();
        }

        private async Task<IEnumerable<IRecentItem>> GetRecentItemsFromDatabaseAsync()
        {
            await LockerSlim.WaitAsync();
            try
            {
                if (Connection == null)
                {
                    return Enumerable.Empty<IRecentItem>();
                }

                // The newest rows come first because they are sorted by Created descending before
                // the limit is applied. With a limit of 10 and 15 stored rows, only the 10 most
                // recent are loaded.
                List<DbRecentItem> recentItems = await Connection.Table<DbRecentItem>().OrderByDescending(x => x.Created).Take(AppSettings.RecentItemsLimit).ToListAsync();
                // The Select is lazy, but it runs over the list already loaded. No database access
                // happens after the lock is released. The stored integer ItemType is cast back to
                // RecentOrSavedItemType.
                return recentItems.Select(x => new RecentItem
                {
                    Id = x.Id,
                    ItemId = x.ItemId,
                    ItemType = (RecentOrSavedItemType)x.ItemType,
                    Heading = x.Heading,
                    SubHeading = x.SubHeading,
                });
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Adds one recent item unless it is null, no connection is available, or an item with the
        /// same ItemId and ItemType is already stored.
        /// </summary>
        public async Task AddRecentItemAsync(IRecentItem recentItem)
        {
            if (recentItem == null)
            {
                return;
            }

            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return;
            }

            // The lock is taken after EnsureConnectionIsInitialized, because that call can enter
            // SetConnectionAsync, which waits on the same lock when Connection is null.
            await LockerSlim.WaitAsync();
            try
            {
                if (Connection == null)
                {
                    return;
                }

                var recentItems = await Connection.Table<DbRecentItem>().ToListAsync();

                // An item counts as a duplicate only when both values match. For example, ItemId
                // 12 with a different ItemType is still inserted.
                if (recentItems.Any(i => i.ItemId == recentItem.ItemId && i.ItemType == (int)recentItem.ItemType))
                {
                    return;
                }

                if (recentItems.Count >= AppSettings.RecentItemsLimit)
                {
                    recentItems.Remove(recentItems.OrderBy(x => x.Created).First());
                }

                await Connection.InsertAsync(recentItem.ToDb());
                // Listeners are told only when a row was actually inserted. The duplicate and
                // no-connection paths return before this line.
                MessagingCenter.Send(MessageSender.GetInstance(), "RecentItemsChanged", "added|false");
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Removes every DbRecentItem row in one transaction, whatever its item type. No change
        /// message is sent here, so callers such as RemapRecentDrugsAsync send their own.
        /// </summary>
        public async Task DeleteAllRecentItemsAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return;
            }

            await Connection.RunInTransactionAsync(tran => { tran.DeleteAll<DbRecentItem>(); });
        }

        /// <summary>
        /// Resolves each saved id through App.RentarelNetDataAccess. Ids that the reference data no
        /// longer knows are dropped from the result. The summaries are returned sorted by
        /// GenericName, not in saved order.
        /// </summary>
        public async Task<List<IDrugSummaryInfo>> GetSavedDrugsAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return new List<IDrugSummaryInfo>();
            }

            // At most AppSettings.SavedDrugsLimit saved rows are read. Each one costs a separate
            // reference lookup in the loop below.
            var savedDrugSummaries = await ExecuteAsync(async () => await Connection.Table<DbSavedDrugSummary>().Take(AppSettings.SavedDrugsLimit).ToListAsync());

            var response = new List<IDrugSummaryInfo>();
            foreach (var summary in savedDrugSummaries)
            {
                var drugSummary = await App.RentarelNetDataAccess.GetDrugSummaryAsync(summary.DrugSummaryId);
                if (drugSummary != null)
                {
                    response.Add(drugSummary);
                }
            }

            response = response.OrderBy(x => x.GenericName).ToList();

            return response;
        }

        /// <summary>
        /// Counts every saved row, without the SavedDrugsLimit cap or the reference lookup. It can
        /// therefore be larger than the list returned by GetSavedDrugsAsync.
        /// </summary>
        public async Task<int> GetSavedDrugCountAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return 0;
            }

            var count = await ExecuteAsync(async () => await this.Connection.Table<DbSavedDrugSummary>().CountAsync());

            return count;
        }


        /// <summary>
        /// Rewrites saved drug ids. Each tuple's Item1 is matched against stored ids, and Item2 is
        /// the id to keep. All saved rows are deleted, and only the mapped ids are added back, so
        /// saved drugs without a mapping are removed.
        /// </summary>
        public async Task<int> RemapSavedDrugsAsync(IEnumerable<Tuple<int, int>> mappings)
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {//CanConnect means it's logged in with user info
                return 0;
            }

            var currentSavedDrugs = await ExecuteAsync(async () => await this.Connection.Table<DbSavedDrugSummary>().ToListAsync());

            if (!currentSavedDrugs.Any())
            {
                return 0;
            }

            // Mappings for ids that are not saved are ignored. With saved ids {5, 7} and mappings
            // (5→50), (9→90), only (5→50) is kept.
            var currentMappings = mappings.Where(m => currentSavedDrugs.Any(c => c.DrugSummaryId == m.Item1)).ToList();


            // The returned count adds deleted rows and inserted rows. In the example above it is 2
            // deletions plus 1 insert, giving 3.
            var count = 0;
            var deleteCount = await DeleteAllSavedDrugAsync();
            count += deleteCount;

            foreach (var mapping in currentMappings)
            {
                // AddSavedDrugAsync skips ids already stored. If two old ids map to the same new
                // id, it is inserted only once and adds 1 to the count.
                var savedCount = await AddSavedDrugAsync(mapping.Item2);
                count += savedCount;
            }

            if (count > 0)
            {
                MessagingCenter.Send(MessageSender.GetInstance(), "SavedItemsChanged", "add");
            }

            return count;
        }

        /// <summary>
        /// Chooses which mappings apply by reading DbRecentDrugSummary rows. It then clears all
        /// DbRecentItem rows and adds one drug-summary recent item for each mapped id found in the
        /// reference data.
        /// </summary>
        public async Task<int> RemapRecentDrugsAsync(IEnumerable<Tuple<int, int>> mappings)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return 0;
            }

            var currentSavedDrugs = await ExecuteAsync(async () => await this.Connection.Table<DbRecentDrugSummary>().ToListAsync());

            if (!currentSavedDrugs.Any())
            {
                return 0;
            }

            var currentMappings = mappings.Where(m => currentSavedDrugs.Any(c => c.DrugSummaryId == m.Item1)).ToList();

            var count = 0;
            // This clears the recent items of every type, not only drug summaries. After this
            // line, only the re-added drug entries remain.
            await DeleteAllRecentItemsAsync();

            foreach (var mapping in currentMappings)
            {
                // A mapped id missing from the reference data is skipped.
                var drugSummary = await App.RentarelNetDataAccess.GetDrugSummaryAsync(mapping.Item2);

                if (drugSummary == null)
                {
                    continue;
                }

                // Each add goes through AddRecentItemAsync, which applies the duplicate check and
                // sends its own RecentItemsChanged message.
                await AddRecentItemAsync(new RecentItem
                {
                    ItemId = drugSummary.DrugSummaryId,
                    ItemType = RecentOrSavedItemType.DrugSummary,
                    Heading = drugSummary.GenericName,
                    SubHeading = drugSummary.BrandNames
                });

                count++;
            }

            if (count > 0)
            {
                // After a 200 ms pause, one more RecentItemsChanged message is sent for the whole
                // remap.
                await Task.Delay(200);
                MessagingCenter.Send(MessageSender.GetInstance(), "RecentItemsChanged", "added|false");
            }

            return count;
        }

        /// <summary>
        /// Remaps compare items by drug id. An item whose old id has no mapping is deleted at once.
        /// Mapped items are rewritten group by group through UpdateItemsForGroupAsync. The result
        /// counts deletions plus inserted rows.
        /// </summary>
        public async Task<int> RemapComparisonGroups(IEnumerable<Tuple<int, int>> mappings)
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return 0;
            }

            var currentCompareItems = await ExecuteAsync(async () => await this.Connection.Table<DbDrugCompareItem>().ToListAsync());
            if (!currentCompareItems.Any())
            {
                return 0;
            }

            var updates = new List<DbDrugCompareItem>();
            var deletionCount = 0;
            foreach (var compareItem in currentCompareItems)
            {
                // FirstOrDefault takes the first tuple whose Item1 matches. A later tuple for the
                // same old id is never used.
                var thisMapping = mappings.FirstOrDefault(m => m.Item1 == compareItem.DrugSummaryId);
                if (thisMapping == null)
                {
                    await Connection.DeleteAsync(compareItem);
                    deletionCount++;
                    continue;
                }

                compareItem.DrugSummaryId = thisMapping.Item2;

                // can't update more than one compare item per group with the same drug due to primary key
                var hasSameGroup = updates.FirstOrDefault(u => u.GroupId == compareItem.GroupId && u.DrugSummaryId == compareItem.DrugSummaryId);
                if (hasSameGroup == null)
                {
                    updates.Add(compareItem);
                }
            }

            var updateCount = 0;
            // UpdateItemsForGroupAsync deletes all of a group's stored items before inserting this
            // list. A group left with fewer than two items loses its group row too.
            foreach (var updateGroup in updates.GroupBy(u => u.GroupId))
            {
                var updateForGroup = await UpdateItemsForGroupAsync(updateGroup.Key, updateGroup);
                updateCount += updateForGroup;
            }

            var count = deletionCount + updateCount;

            if (count > 0)
            {
                MessagingCenter.Send(MessageSender.GetInstance(), "CompareGroupsChanged", "update");
            }

            return count;
        }

        /// <summary>
        /// Inserts a saved row only when none exists for the id. It returns the insert's row count,
        /// or 0 when the id was already saved or no connection is available.
        /// </summary>
        public async Task<int> AddSavedDrugAsync(int drugSummaryId)
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return 0;
            }

            var response = 0;
            var finds = await ExecuteAsync(async () => await Connection.Table<DbSavedDrugSummary>().Where(x => x.DrugSummaryId == drugSummaryId).ToListAsync());
            if (finds.Count < 1)
            {
                response = await ExecuteAsync(async () => await Connection.InsertAsync(new DbSavedDrugSummary { DrugSummaryId = drugSummaryId }));
            }

            return response;
        }

        /// <summary>
        /// The delete matches by the primary key of a new object that has only DrugSummaryId set.
        /// The result is the number of rows the delete reports.
        /// </summary>
        public async Task<int> DeleteSavedDrugAsync(int drugSummaryId)
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return 0;
            }

            var response = await ExecuteAsync(async () => await Connection.DeleteAsync(new DbSavedDrugSummary { DrugSummaryId = drugSummaryId }));
            return response;
        }

        /// <summary>
        /// The lambda writes the DeleteAll result into response, which is captured. The caller
        /// receives the number of rows removed.
        /// </summary>
        public async Task<int> DeleteAllSavedDrugAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return 0;
            }

            var response = 0;
            await ExecuteAsync(async () => await Connection.RunInTransactionAsync(tran =>
            {
                response = tran.DeleteAll<DbSavedDrugSummary>();
            }));

            return response;
        }

        /// <summary>
        /// Builds the section list a user sees. Every lookup section appears, in its default form
        /// unless the user stored a different SortOrder. The list is then sorted by the resulting
        /// SortOrder. User rows with no matching lookup section are ignored.
        /// </summary>
        public async Task<List<DbLookupDrugSummarySection>> GetUserDrugSummarySections()
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return new List<DbLookupDrugSummarySection>();
            }

            await EnsureConnectionIsInitialized();

            List<DbDrugSummarySectionOrder> userSections;
            await LockerSlim.WaitAsync();
            try
            {
                userSections = Connection == null ? null : await Connection.Table<DbDrugSummarySectionOrder>().ToListAsync();
            }
            finally
            {
                LockerSlim.Release();
            }

            if (userSections == null)
            {
                return new List<DbLookupDrugSummarySection>();
            }

            var allSections = await App.RentarelNetDataAccess.GetLookupDrugSummarSections();
            // Left join: when a user row exists and differs, a copy is made with the user's
            // SortOrder. For example, section 4 with default order 2 and user order 7 comes back
            // with 7. Otherwise the lookup object itself is returned.
            return (from lkupSection in allSections
                    join userSection in userSections on lkupSection.LookupDrugSummarySectionId equals userSection.LookupDrugSummarySectionId
                        into ljUserSection
                    from foundUserSection in ljUserSection.DefaultIfEmpty()
                    select
                        foundUserSection != null && foundUserSection.SortOrder != lkupSection.SortOrder
                            ? new DbLookupDrugSummarySection
                            {
                                LookupDrugSummarySectionId = lkupSection.LookupDrugSummarySectionId,
                                Code = lkupSection.Code,
                                Description = lkupSection.Description,
                                SortOrder = foundUserSection.SortOrder,
                                Hidden = lkupSection.Hidden,
                                Active = lkupSection.Active,
                            }
                            : lkupSection).OrderBy(finalSection => finalSection.SortOrder).ToList();
        }

        /// <summary>
        /// Stores only the sections whose order differs from the lookup default. The stored rows
        /// are then exactly the overrides that GetUserDrugSummarySections applies.
        /// </summary>
        public async Task<int> SaveSectionOrderListAsync(List<DbLookupDrugSummarySection> inputList)
        {
            var canConnect = await EnsureConnectionIsInitialized();
            if (!canConnect)
            {
                return 0;
            }

            var response = 0;
            var allSections = await App.RentarelNetDataAccess.GetLookupDrugSummarSections();

            // This query is lazy. It runs when InsertAll enumerates it inside the transaction.
            // Input sections missing from the lookup data are dropped by the join.
            var insertList = (from userSection in inputList
                    join lkupSection in allSections on userSection.LookupDrugSummarySectionId equals lkupSection.LookupDrugSummarySectionId
                    where lkupSection.SortOrder != userSection.SortOrder
                    select new { userSection, lkupSection })
                .Select(c => new DbDrugSummarySectionOrder
                {
                    LookupDrugSummarySectionId = c.userSection.LookupDrugSummarySectionId,
                    SortOrder = c.userSection.SortOrder,
                });

            await ExecuteAsync(async () =>
            {
                // All old overrides are deleted before the new ones are inserted, in one
                // transaction. A section moved back to its default order therefore loses its
                // stored row.
                await Connection.RunInTransactionAsync(tran =>
                {
                    tran.DeleteAll<DbDrugSummarySectionOrder>();
                    tran.InsertAll(insertList, true);
                });
            });

            return response;
        }

        #region Comparisons
        public async Task<bool> HasGroupsAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return false;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return false;
                }

                return await Connection.Table<DbDrugCompareGroup>().CountAsync() > 0;
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Groups are ordered by SortOrder, then Name, and capped at
        /// AppSettings.CompareGroupsLimit.
        /// </summary>
        public async Task<List<DbDrugCompareGroup>> GetGroupsAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return new List<DbDrugCompareGroup>();
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return new List<DbDrugCompareGroup>();
                }

                var compareGroups = await Connection.Table<DbDrugCompareGroup>().OrderBy(row => row.SortOrder).ThenBy(row => row.Name).Take(AppSettings.CompareGroupsLimit).ToListAsync();

                foreach (var c in compareGroups)
                {
                    // Only a positive SortOrder sets SortGroup to 1. A group with SortOrder 0
                    // keeps whatever SortGroup it was loaded with.
                    if (c.SortOrder > 0)
                    {
                        c.SortGroup = 1;
                    }
                }

                return compareGroups;
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public async Task<DbDrugCompareGroup> GetGroupByNameAsync(string groupName)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return null;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return null;
                }

                // The name match ignores case because both sides are lower-cased. "Statins" finds
                // a stored "statins".
                return await Connection.Table<DbDrugCompareGroup>().Where(row => row.Name.ToLower() == groupName.ToLower()).FirstOrDefaultAsync();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Normalises the name, then either returns the existing group with that name and SortOrder
        /// unchanged, or writes the group and reads it back.
        /// </summary>
        public async Task<DbDrugCompareGroup> SaveGroupAsync(DbDrugCompareGroup compareGroup)
        {
            if (compareGroup == null)
            {
                return null;
            }

            compareGroup.Name = (compareGroup.Name ?? "").Trim();
            if (string.IsNullOrEmpty(compareGroup.Name))
            {
                // A blank or whitespace-only name is replaced with a name built from the current
                // local time. A group therefore always gets a name.
                compareGroup.Name = $"Group [{DateTime.Now}]";
            }

            var foundByName = await GetGroupByNameAsync(compareGroup.Name);

            // If it's the same group name and the same sortOrder just return the one with the same name and no changes made.
            if (foundByName != null && compareGroup.SortOrder == foundByName.SortOrder)
            {
                compareGroup = foundByName;
            }
            else
            {
                // The lock is taken only around the write. GetGroupByNameAsync takes the lock
                // itself, so both lookups must stay outside it.
                await LockerSlim.WaitAsync();

                try
                {
                    if (Connection == null)
                    {
                        return null;
                    }

                    await Connection.InsertOrReplaceAsync(compareGroup);
                }
                finally
                {
                    LockerSlim.Release();
                }

                // Reading back by name returns the stored row, including any values the database
                // assigned on insert.
                compareGroup = await GetGroupByNameAsync(compareGroup.Name);
            }

            return compareGroup;
        }

        /// <summary>
        /// Applies deletes and then insert-or-replace updates in one transaction. Both sequences
        /// are enumerated inside the transaction, so a lazy sequence is evaluated there.
        /// </summary>
        public async Task DeleteOrUpdateCompareItems(IEnumerable<DbDrugCompareItem> deleteItems, IEnumerable<DbDrugCompareItem> updateItems)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return;
                }

                await Connection.RunInTransactionAsync(tran =>
                {
                    if (deleteItems.Any())
                    {
                        foreach (var compareItem in deleteItems)
                        {
                            tran.Delete(compareItem);
                        }
                    }

                    if (updateItems.Any())
                    {
                        foreach (var compareItem in updateItems)
                        {
                            tran.InsertOrReplace(compareItem);
                        }
                    }
                });
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Removes a group's items and then the group row in one transaction. The item table name
        /// comes from GetMapping.
        /// </summary>
        public async Task<int> DeleteGroupAsync(int groupId)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return 0;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return 0;
                }

                await Connection.RunInTransactionAsync(tran =>
                {
                    tran.Execute("DELETE from " + GetMapping<DbDrugCompareItem>() + " where groupid = @groupId", groupId);
                    tran.Delete<DbDrugCompareGroup>(groupId);
                });
            }
            finally
            {
                LockerSlim.Release();
            }
            return 0;
        }

        /// <summary>
        /// Items are deleted before groups in the same transaction, so no item is left pointing to
        /// a deleted group.
        /// </summary>
        public async Task<int> DeleteAllGroupsAsync()
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return 0;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return 0;
                }

                await Connection.RunInTransactionAsync(tran =>
                {
                    tran.DeleteAll<DbDrugCompareItem>();
                    tran.DeleteAll<DbDrugCompareGroup>();
                });
            }
            finally
            {
                LockerSlim.Release();
            }
            return 0;
        }

        /// <summary>
        /// Replaces every stored item of the group with the given list. Two or more items are
        /// inserted. With one item or none, the group row is deleted as well. For example, a single
        /// remaining item yields 0 and removes the group.
        /// </summary>
        public async Task<int> UpdateItemsForGroupAsync(int groupId, IEnumerable<DbDrugCompareItem> items)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return 0;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return 0;
                }

                // The one-element array holds the inserted count written inside the transaction
                // lambda. It is read after the transaction has finished.
                var total = new[] { 0 };

                await Connection.RunInTransactionAsync(tran =>
                {
                    // Let's delete all the children, because we might not be updating all of them and
                    // that will cause the total counts to be off.
                    tran.Execute("delete from DrugCompareItem where GroupId=@groupID", groupId);

                    // The list is materialised once so that Count and InsertAll do not enumerate a
                    // lazy sequence twice.
                    var itemList = items as IList<DbDrugCompareItem> ?? items.ToList();

                    if (itemList.Count > 1)
                    {
                        // Let's add the items if we have at least two drugs
                        total[0] += tran.InsertAll(itemList, true);
                    }
                    else
                    {
                        // If we don't have enough Drug Items, let's remove the top level object as well.
                        tran.Execute("delete from DrugCompareGroup where _id=@groupId", groupId);
                    }
                });

                return total[0];
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Returns the group's items by SortOrder, at most AppSettings.CompareItemsLimit, or an
        /// empty list when unavailable.
        /// </summary>
        public async Task<List<DbDrugCompareItem>> GetItemsAsync(int groupId)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return new List<DbDrugCompareItem>();
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return new List<DbDrugCompareItem>();
                }

                return await Connection.Table<DbDrugCompareItem>().Where(row => row.GroupId == groupId).OrderBy(row => row.SortOrder).Take(AppSettings.CompareItemsLimit).ToListAsync();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Deletes one drug from a group. If that delete removed a row and no items remain, the
        /// group row is deleted in the same transaction. A group with one remaining item is kept,
        /// unlike in UpdateItemsForGroupAsync.
        /// </summary>
        public async Task RemoveItemFromGroupAsync(int groupId, int drugSummaryId)
        {
            var canConnect = await EnsureConnectionIsInitialized();

            if (!canConnect)
            {
                return;
            }

            await LockerSlim.WaitAsync();

            try
            {
                if (Connection == null)
                {
                    return;
                }

                await Connection.RunInTransactionAsync(tran =>
                {
                    var rows = tran.Execute("delete from DrugCompareItem where GroupId = @groupID and DrugSummaryId = @drugSummaryId", groupId,
                        drugSummaryId);

                    if (rows > 0)
                    {
                        // The remaining items are counted on the transaction's own connection,
                        // since this method already holds LockerSlim.
                        var remaining = tran.Table<DbDrugCompareItem>().Where(row => row.GroupId == groupId).Count();

                        if (remaining == 0)
                        {
                            tran.Delete<DbDrugCompareGroup>(groupId);
                        }
                    }
                });
            }
            finally
            {
                LockerSlim.Release();
            }
        }
        #endregion

        #region Authentication
        /// <summary>
        /// Reopens the connection, signs in with the client and returns false on failure. On
        /// success it fetches account details, stores them with the credentials and token expiry,
        /// and reopens again so that the new user's database is used.
        /// </summary>
        public async Task<bool> AuthenticateAsync(string userName, string password)
        {
            await ResetConnectionAsync();

            if (!await Client.Authenticate(userName, password))
            {
                return false;
            }

            // GetUserAccountInfo throws WebServiceException when the service reports a message.
            // That exception ends sign-in before any login info is stored.
            var accountInfo = await GetUserAccountInfo();

            var info = new UserInfoModel
            {
                FirstName = accountInfo.FirstName,
                LastName = accountInfo.LastName,
                WorkZipCode = accountInfo.WorkZipCode,
                UserName = userName,
                Password = password,
                Profession = accountInfo.Profession,
                Specialty = accountInfo.Specialty,
                UserId = accountInfo.Id,
                TokenExpiry = Client.TokenInfo.Expires,
            };

            App.LoginPreference.StoreUserInfo(info);
            await ResetConnectionAsync();

            return true;
        }

        /// <summary>
        /// Registers through the admin endpoint. Any response other than "OK" is returned as is and
        /// nothing is stored. On "OK" the new user's details and credentials are stored and the
        /// connection reopened.
        /// </summary>
        public async Task<string> CreateUserAsync(AdminRegisterBindingModel model)
        {
            await App.RefreshAdminCredentials();
            var response = await AdminMethods.RegisterUser(model);

            if (!response.Equals("OK"))
            {
                return response;
            }

            var accountInfo = await GetUserAccountInfo();

            var info = new UserInfoModel
            {
                FirstName = model.FirstName,
                LastName = model.LastName,
                WorkZipCode = model.WorkZipCode,
                Profession = model.Profession,
                Specialty = model.Specialty,
                UserName = model.Email,
                Password = model.ConfirmPassword,
                UserId = accountInfo.Id,
                TokenExpiry = Convert.ToDateTime(model.TokenExpiry),
            };

            App.LoginPreference.StoreUserInfo(info);
            await ResetConnectionAsync();

            return response;
        }

        /// <summary>
        /// Follows the same steps as CreateUserAsync, but calls the NetworkIDReregister endpoint.
        /// Login info is stored only when the response is "OK".
        /// </summary>
        public async Task<string> NetworkIdReregisterAsync(AdminRegisterBindingModel model)
        {
            await App.RefreshAdminCredentials();
            var response = await AdminMethods.NetworkIDReregister(model);

            if (response.Equals("OK"))
            {
                var accountInfo = await GetUserAccountInfo();

                var info = new UserInfoModel()
                {
                    FirstName = model.FirstName,
                    LastName = model.LastName,
                    WorkZipCode = model.WorkZipCode,
                    Profession = model.Profession,
                    Specialty = model.Specialty,
                    UserName = model.Email,
                    Password = model.ConfirmPassword,
                    UserId = accountInfo.Id,
                    TokenExpiry = Convert.ToDateTime(model.TokenExpiry),
                };

                App.LoginPreference.StoreUserInfo(info);
                await ResetConnectionAsync();
            }

            return response;
        }

        /// <summary>
        /// On "OK", the client's token is cleared and credentials are refreshed so that a new token
        /// is issued after the account change.
        /// </summary>
        public async Task<string> UpdateUserAccountAsync(RegisterBindingModel model)
        {
            await App.RefreshCredentials();

            var response = await AccountMethods.UpdateUserAccount(model);

            if (response.Equals("OK"))
            {
                App.RentarelClient.TokenInfo = null;
                await App.RefreshCredentials();
            }

            return response;
        }

        /// <summary>
        /// Returns an empty model when the service gives no response. It throws WebServiceException
        /// when the JSON is empty or carries a Message. Otherwise it maps the named JSON fields.
        /// </summary>
        public async Task<UserInfoViewModel> GetUserAccountInfo()
        {
            await App.RefreshCredentials();
            string message;
            var accountAccountInfoResponse = await AccountMethods.FetchUserInfo();
            if (accountAccountInfoResponse == null)
            {
                return new UserInfoViewModel();
            }

            // An empty JSON object is turned into an error message, so it throws below instead of
            // producing a model with no values.
            message = accountAccountInfoResponse.HasValues ? (string)accountAccountInfoResponse.SelectToken("Message") : "No response from web service";

            if (!string.IsNullOrWhiteSpace(message))
            {
                throw new WebServiceException($"Error getting user account info: {message}");
            }

            return new UserInfoViewModel
            {
                Id = (int)accountAccountInfoResponse.SelectToken("Id"),
                Email = (string)accountAccountInfoResponse.SelectToken("Email"),
                FirstName = (string)accountAccountInfoResponse.SelectToken("FirstName"),
                LastName = (string)accountAccountInfoResponse.SelectToken("LastName"),
                WorkZipCode = (string)accountAccountInfoResponse.SelectToken("WorkZipCode"),
                Profession = (string)accountAccountInfoResponse.SelectToken("Profession"),
                Specialty = (string)accountAccountInfoResponse.SelectToken("Specialty"),
                IsPasswordConfirmed = (bool)accountAccountInfoResponse.SelectToken("PasswordConfirmed")
            };
        }

        /// <summary>
        /// After a successful change, credentials are refreshed with the new password so that later
        /// calls authenticate with it.
        /// </summary>
        public async Task<string> ChangePasswordAsync(ChangePasswordBindingModel model)
        {
            await App.RefreshCredentials();

            var response = await AccountMethods.ChangePassword(model);

            if (response.Equals("OK"))
            {
                await App.RefreshCredentials(model.NewPassword);
            }

            return response;
        }

        /// <summary>
        /// As in ChangePasswordAsync, "OK" triggers a credential refresh using the new password.
        /// </summary>
        public async Task<string> SetConfirmedPasswordAsync(ChangeTempPasswordBindingModel model)
        {
            await App.RefreshCredentials();

            var response = await AccountMethods.SetConfirmedPassword(model);

            if (response.Equals("OK"))
            {
                await App.RefreshCredentials(model.NewPassword);
            }

            return response;
        }

        /// <summary>
        /// Uses admin credentials because a password reset is requested before the user can sign
        /// in. The continuation does not return to the captured context.
        /// </summary>
        public async Task<string> ResetPasswordAsync(AdminRegisterBindingModel email)
        {
            await App.RefreshAdminCredentials();
            var result = await AdminMethods.ResetPassword(email).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Fetches the profession and specialty lists with admin credentials and returns only that
        /// part of the response.
        /// </summary>
        public async Task<ValroNix.Api.ServiceContract.Portable.Admin.Info.ProfessionSpecialtyInfo> GetProfessionSpecialtyInfo()
        {
            await App.RefreshAdminCredentials();
            var response = await AdminMethods.GetProfessionSpecialtyInfo();

            return response.ProfessionSpecialtyInfo;
        }

        /// <summary>
        /// The result string is returned unchanged. Stored login info is not updated here.
        /// </summary>
        public async Task<string> ChangeEmailAsync(ChangeEmailBindingModel model)
        {
            await App.RefreshCredentials();

            var result = await AccountMethods.ChangeEmail(model);

            return result;
        }

        /// <summary>
        /// Asks the admin endpoint whether the given user key exists and returns its answer.
        /// </summary>
        public async Task<bool> IsUserKeyExistAsync(string key)
        {
            await ValroNix.Core.App.RefreshAdminCredentials();
            var response = await AdminMethods.IsUserKeyExist(key);

            return response;
        }

        /// <summary>
        /// Fetches legal text for the given database version with admin credentials.
        /// </summary>
        public async Task<ValroNix.Api.ServiceContract.Portable.Admin.RequestResponse.GetLegalTextResponse> GetLegalTextAsync(long dbversion)
        {
            await App.RefreshAdminCredentials();

            var response = await AdminMethods.GetLegalTextAsync(dbversion);

            return response;
        }

        #endregion
    }
}
