using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.UserInfo.Db;

namespace ValroNix.Core.Data.DataAccess.UserInfo
{
    /// <summary>
    /// Comparison lists on the user's database: their drugs, and the popular (sample) lists the
    /// service offers.
    /// </summary>
    public class CompareMethods
    {
        private readonly UserDataAccess _userDataAccess;

        public CompareMethods(UserDataAccess userDataAccess)
        {
            _userDataAccess = userDataAccess;
        }

        /// <summary>
        /// The drugs of a list in their saved order; drugs missing from the reference data are left
        /// out.
        /// </summary>
        public async Task<List<IDrugSummaryInfo>> GetSearchItemsForGroupAsync(int groupId)
        {
            var items = await _userDataAccess.GetItemsAsync(groupId);

            var response = new List<IDrugSummaryInfo>();
            foreach (var item in items)
            {
                var drugSummary = await App.RentarelNetDataAccess.GetDrugSummaryAsync(item.DrugSummaryId);
                if (drugSummary != null)
                {
                    response.Add(drugSummary);
                }
            }

            return response;
        }

        /// <summary>
        /// Saves the service's sample lists as popular comparisons (SortGroup 1). Returns false when
        /// the service gives none or reports an error, so the caller tries again later.
        /// </summary>
        public async Task<bool> LoadSampleCompareGroups(MobileMethods mobileMethods)
        {
            await App.RefreshCredentials();
            var response = await mobileMethods.GetDrugCompareGroupInfoAsync();

            if (response?.Error?.Code != 0 || response.CompareGroups == null)
            {
                return false;
            }

            foreach (var sample in response.CompareGroups)
            {
                var group = await _userDataAccess.SaveGroupAsync(new DbDrugCompareGroup { Name = sample.Name, SortOrder = sample.SortOrder, SortGroup = 1 });
                if (group?.Id != null)
                {
                    await SaveItemsAsync(group.Id.Value, sample.DrugSummaryIds ?? new List<int>());
                }
            }

            return true;
        }

        public async Task<bool> HasPopularComparisons()
        {
            var count = await _userDataAccess.ExecuteAsync(async () =>
                await _userDataAccess.Connection.Table<DbDrugCompareGroup>().Where(row => row.SortGroup != 0 || row.SortOrder > 0).CountAsync());

            return count > 0;
        }

        /// <summary>
        /// Replaces the drugs of a list, in the given order.
        /// </summary>
        public async Task SaveItemsAsync(int groupId, List<int> drugSummaryIds)
        {
            var items = drugSummaryIds.Distinct().Select((drugSummaryId, index) => new DbDrugCompareItem
            {
                GroupId = groupId,
                DrugSummaryId = drugSummaryId,
                SortOrder = index
            });

            await _userDataAccess.UpdateItemsForGroupAsync(groupId, items);
        }

        public Task RemoveItemFromGroupAsync(int groupId, int drugSummaryId)
        {
            return _userDataAccess.RemoveItemFromGroupAsync(groupId, drugSummaryId);
        }
    }
}
