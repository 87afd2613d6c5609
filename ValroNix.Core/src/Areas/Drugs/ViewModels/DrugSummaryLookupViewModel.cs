namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    using Common.ViewModels;
    using Config;
    using Data.Models.Common;
    using System.Threading.Tasks;

    /// <summary>
    /// Its search behaves the same as DrugSummaryHomeViewModel.SearchDrugSummary.
    /// </summary>
    public class DrugSummaryLookupViewModel : BaseViewModel
    {
        /// <summary>
        /// Gets a list of meta-matches matching a search term.  Usually this will be one meta match with several drugs but it could be 2 or more.
        /// </summary>
        public async Task<DrugSummarySearchResults> SearchDrugSummary(string searchText)
        {
            // Search results are capped at 100.
            var results = await App.RentarelNetDataAccess.SearchDrugSummaryAsync(searchText, AppSettings.SearchLimit);
            return results;
        }
    }
}
