/*
 * Holds the state for the comparison landing screen: the drugs currently picked for comparison,
 * copied from App.CompareItems, and the saved comparison groups read from App.UserDataAccess.
 * Initialize must run first; it fills both and builds ComparListGrouped, the sectioned list of
 * groups. Methods that change picks or groups update the app-wide data first and then refresh the
 * copies here. SetResults builds Results, one section of the current picks, which
 * ClearCompareItems and RemoveCompareItem edit in place.
 */
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.UserInfo.Db;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ValroNix.Core.Areas.Compare.ViewModels
{
    public class CompareLandingViewModel : BaseViewModel
    {
        ObservableCollection<DbDrugCompareGroup> _compareGroups;
        ObservableCollection<IDrugSummaryInfo> _compareItems;
        ObservableCollection<Grouping<string, DbDrugCompareGroup>> _comparListGrouped;
        bool _havePopularComparisons;
        ObservableCollection<Grouping<string, IDrugSummaryInfo>> _results;

        /// <summary>
        /// True once at least two drugs are picked; it reads CompareItems, so it depends on
        /// Initialize having set it.
        /// </summary>
        public bool MultipleItemsFound
        {
            get
            {
                return CompareItems.Count >= 2;
            }
        }

        public ObservableCollection<DbDrugCompareGroup> CompareGroups
        {
            get { return _compareGroups; }
            set { SetProperty(ref _compareGroups, value, "CompareGroups"); }
        }

        public ObservableCollection<Grouping<string, DbDrugCompareGroup>> ComparListGrouped
        {
            get { return _comparListGrouped; }
            set { SetProperty(ref _comparListGrouped, value, "ComparListGrouped"); }
        }

        public bool HavePopularComparisons
        {
            get { return _havePopularComparisons; }
            set { SetProperty(ref _havePopularComparisons, value, "HavePopularComparisons"); }
        }

        public ObservableCollection<IDrugSummaryInfo> CompareItems
        {
            get { return _compareItems; }
            set { SetProperty(ref _compareItems, value, "CompareItems"); }
        }
        public ObservableCollection<Grouping<string, IDrugSummaryInfo>> Results
        {
            get { return _results; }
            set { SetProperty(ref _results, value, "Results"); }
        }

        public async Task<bool> Initialize()
        {
            await App.LoadSampleCompareGroupsIfNeeded();

            // A new collection is made from App.CompareItems, so later edits to this one do not
            // change the app list.
            CompareItems = new ObservableCollection<IDrugSummaryInfo>(App.CompareItems);

            try
            {
                var results = await App.UserDataAccess.GetGroupsAsync();
                CompareGroups = new ObservableCollection<DbDrugCompareGroup>(results);

                HavePopularComparisons = await App.UserDataAccess.CompareMethods.HasPopularComparisons();

                GetCompareListByGroups();
            }
            catch (NullReferenceException)
            {
                CompareGroups = new ObservableCollection<DbDrugCompareGroup>();
            }

            return true;
        }

        void SetCompareItems()
        {
            //reset compare items
            CompareItems = new ObservableCollection<IDrugSummaryInfo>(App.CompareItems);
        }

        public async Task<bool> LoadCompareItems(int groupId)
        {
            // On iOS, loading a group also records the first-time compare tab bar feature as
            // shown, once.
            if (App.OnIOS)
            {
                bool hasBeenShown = await App.Features.HasFeatureBeenShown(AppFeatureNames.CompareFirstTimeTabBarItem);

                if (hasBeenShown == false)
                {
                    await App.Features.SetFeatureHasBeenShown(AppFeatureNames.CompareFirstTimeTabBarItem, true);
                }
            }

            await App.LoadCompareItems(groupId, null);
            SetCompareItems();

            return true;
        }

        public void ClearCompareItems()
        {
            App.ClearCompareItems();
            // The key is built the same way as in SetResults so the lookup matches; Results must
            // already have been set by SetResults, since Where needs a non-null source.
            var currentResults = Results.Where(grp => grp.Key == "Drug Selections:".ToUpper()).FirstOrDefault();
            if (currentResults != null)
            {
                Results.Remove(currentResults);
            }
            SetCompareItems();
        }

        public void RemoveCompareItem(int drugSummaryId)
        {
            App.RemoveFromCompareItems(drugSummaryId);
            var currentResults = Results.Where(grp => grp.Key == "Drug Selections:".ToUpper()).FirstOrDefault();
            if (currentResults != null)
            {
                // Only the first entry with a matching DrugSummaryId is removed from the displayed
                // section.
                var currentCompareItem = currentResults.Where(x => x.DrugSummaryId == drugSummaryId).FirstOrDefault();
                if (currentCompareItem != null)
                {
                    currentResults.Remove(currentCompareItem);
                }
            }
            SetCompareItems();
        }

        public async Task<bool> DeleteCompareGroup(int groupId)
        {
            await App.UserDataAccess.DeleteGroupAsync(groupId);

            var results = await App.UserDataAccess.GetGroupsAsync();
            // Only CompareGroups is reloaded; ComparListGrouped keeps its old sections until
            // GetCompareListByGroups runs again.
            CompareGroups = new ObservableCollection<DbDrugCompareGroup>(results);

            return true;
        }


        public async Task<bool> ClearCompareGroups()
        {
            await App.UserDataAccess.DeleteAllGroupsAsync();

            var results = await App.UserDataAccess.GetGroupsAsync();
            // As with a single delete, the grouped list is not rebuilt here.
            CompareGroups = new ObservableCollection<DbDrugCompareGroup>(results);

            return true;
        }

        public void GetCompareListByGroups()
        {
            // Items are sorted by SortOrder before grouping, so each section keeps that order and
            // sections appear in the order of their first item. SortGroup 0 is titled "My
            // Comparisons" and any other value "Popular Comparisons"; for example, SortGroup
            // values 0, 1 and 2 give three sections, two of them titled "Popular Comparisons".
            var grouped =
                from item in CompareGroups
                orderby item.SortOrder
                group item by item.SortGroup into grp
                select new Grouping<string, DbDrugCompareGroup>(grp.Key == 0 ? "My Comparisons" : "Popular Comparisons", grp);

            ComparListGrouped = new ObservableCollection<Grouping<string, DbDrugCompareGroup>>(grouped);
        }

        public void SetResults()
        {
            // Every item goes under the same key, so Results holds one section, or none when
            // CompareItems is empty.
            var groups =
                   from item in CompareItems
                   group item by "Drug Selections:".ToUpper() into grp
                   select new Grouping<string, IDrugSummaryInfo>(grp.Key, grp);

            Results = new ObservableCollection<Grouping<string, IDrugSummaryInfo>>(groups);
        }
    }
}
