/*
 * Feeds a landing list that shows either recently viewed items or saved drugs, one set at a time.
 * Each load replaces Items with a new collection, so the setter raises a change for the whole
 * list. It also sets the matching empty-state flag and clears the other, so at most one empty
 * message is shown after a load.
 */
namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    using Common.ViewModels;
    using Data.Models.Common.Interfaces;
    using Data.Models.UserInfo;
    using Data.Models.UserInfo.Interfaces;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;

    public class DrugSummaryLandingViewModel : BaseViewModel
    {
        private ObservableCollection<IRecentOrSavedItem> _items;
        private bool _showNoRecentItems;
        private bool _showNoSavedItems;

        public ObservableCollection<IRecentOrSavedItem> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged();
            }
        }

        public bool ShowNoRecentItems
        {
            get => _showNoRecentItems;
            set
            {
                _showNoRecentItems = value;
                OnPropertyChanged();
            }
        }

        public bool ShowNoSavedItems
        {
            get => _showNoSavedItems;
            set
            {
                _showNoSavedItems = value;
                OnPropertyChanged();
            }
        }

        public DrugSummaryLandingViewModel()
        {
            Items = new ObservableCollection<IRecentOrSavedItem>();
        }

        public async Task LoadRecentItemsAsync()
        {
            // Cleared first so the saved-items empty message does not linger while recent items
            // load.
            ShowNoSavedItems = false;
            var recentItems = await App.UserDataAccess.GetRecentItemsAsync();
            Items = new ObservableCollection<IRecentOrSavedItem>(recentItems);
            ShowNoRecentItems = Items.Count == 0;
        }

        public async Task LoadSavedItemsAsync()
        {
            ShowNoRecentItems = false;
            var savedItems = await App.UserDataAccess.GetSavedDrugsAsync();
            // Saved drugs are mapped into SavedItem entries: the drug summary id becomes the item
            // id, the generic name the heading and the brand names the subheading. The query is
            // lazy and runs when the collection below copies it.
            var listBind = savedItems.Select(savedItem => new SavedItem
            {
                ItemId = savedItem.DrugSummaryId,
                ItemType = RecentOrSavedItemType.DrugSummary,
                Heading = savedItem.GenericName,
                SubHeading = savedItem.BrandNames
            });
            Items = new ObservableCollection<IRecentOrSavedItem>(listBind);
            // True only when the mapped list is empty, for example when no drugs have been saved.
            ShowNoSavedItems = Items.Count == 0;
        }
    }
}
