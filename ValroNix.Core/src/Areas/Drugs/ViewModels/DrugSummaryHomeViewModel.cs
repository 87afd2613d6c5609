namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    using Common.ViewModels;
    using Config;
    using Data.Models.Common;
    using System.Threading.Tasks;

    /// <summary>
    /// Backs the drug summary home page.
    /// </summary>
    public class DrugSummaryHomeViewModel : BaseViewModel
    {
        public DrugSummaryHomeViewModel()
        {

        }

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
