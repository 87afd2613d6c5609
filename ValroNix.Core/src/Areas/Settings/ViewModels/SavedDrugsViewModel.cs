/*
 * Backs the saved-drugs page. LoadSavedItems fills SavedItems from user storage. The remove and
 * clear methods change storage but never touch SavedItems, so callers must reload afterwards, as
 * the page does.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Utilities;
using Xamarin.Forms;

namespace ValroNix.Core.Areas.Settings.ViewModels
{
    public class SavedDrugsViewModel : BaseViewModel
    {
        /// <summary>
        /// <see cref="IDrugSummaryInfo"/>
        /// </summary>
        public List<IDrugSummaryInfo> SavedItems { get; set; }

        public async Task<bool> LoadSavedItems()
        {
            SavedItems = await App.UserDataAccess.GetSavedDrugsAsync();
            return true;
        }//LoadSavedItems

        public async Task<bool> RemoveSavedDrugItem(int drugSummaryId)
        {
            await App.UserDataAccess.DeleteSavedDrugAsync(drugSummaryId);
            // Sent only after the delete has been awaited, so any page subscribed to
            // "SavedItemsChanged" that re-reads storage sees the drug gone.
            MessagingCenter.Send(MessageSender.GetInstance(), "SavedItemsChanged", "remove");
            return true;
        }//RemoveSavedDrugItem

        public async Task<bool> ClearSavedItems()
        {
            // Clearing goes through the App-level helper rather than the data access, and unlike
            // removal this method sends no message itself.
            await App.ClearSavedItems();
            return true;
        }//ClearSavedItems
    }
}
