using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.UserInfo.Db;
using ValroNix.Core.Utilities;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Settings.ViewModels
{
    /// <summary>
    /// Splits saved comparison groups into "My Comparisons" and "Popular Comparisons" sections for
    /// a grouped list.
    /// </summary>
    public class SavedComparisonsViewModel : BaseViewModel
    {
        private ObservableCollection<Grouping<string, DbDrugCompareGroup>> _compareListGrouped;

        /// <summary>
        /// <see cref="DbDrugCompareGroup"/>
        /// </summary>
        public List<DbDrugCompareGroup> SavedGroups { get; set; }

        /// <summary>
        /// Gets or sets the compare list grouped.
        /// </summary>
        /// <value>The compare list grouped.</value>
        public ObservableCollection<Grouping<string, DbDrugCompareGroup>> CompareListGrouped
        {
            get => _compareListGrouped;
            set => SetProperty(ref _compareListGrouped, value);
        }

        /// <summary>
        /// Loads the saved comparison items.
        /// </summary>
        /// <returns>The saved comparison items.</returns>
        public async Task LoadSavedComparisonItems()
        {
            // Get saved comparissons
            SavedGroups = (await App.UserDataAccess.GetGroupsAsync()).ToList();

            // Prepare grouping "My Comparisons" and "Popular Comparisons"
            var comparisonGroups =
                from item in SavedGroups
                group item by item.SortGroup
                into grp
                select new Grouping<string, DbDrugCompareGroup>(grp.Key == 0 ? "My Comparisons" : "Popular Comparisons", grp);

            // A new collection is assigned on every load, so SetProperty raises a change and the
            // bound list rebinds.
            CompareListGrouped = new ObservableCollection<Grouping<string, DbDrugCompareGroup>>(comparisonGroups);
        }//LoadSavedComparisonItems

        /// <summary>
        /// Removes the saved comparison item.
        /// </summary>
        /// <returns>The saved comparison item.</returns>
        /// <param name="groupId">Group identifier.</param>
        public async Task RemoveSavedComparisonItem(int groupId)
        {
            await App.UserDataAccess.DeleteGroupAsync(groupId);
            // Listeners of "CompareGroupsChanged" get "remove" for a single delete and "clear" for
            // a delete of all, after the database change has finished.
            MessagingCenter.Send(MessageSender.GetInstance(), "CompareGroupsChanged", "remove");
        }

        /// <summary>
        /// Clears the saved comparison items.
        /// </summary>
        /// <returns>The saved comparison items.</returns>
        public async Task ClearSavedComparisonItems()
        {
            await App.UserDataAccess.DeleteAllGroupsAsync();
            MessagingCenter.Send(MessageSender.GetInstance(), "CompareGroupsChanged", "clear");
        }
    }
}
