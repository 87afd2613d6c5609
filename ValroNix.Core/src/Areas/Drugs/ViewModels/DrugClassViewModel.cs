/*
 * Carries a drug class id and name, and fetches the drug summaries for that id through the app's
 * data access while marking the view model busy with a progress text.
 */
namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    using Common.ViewModels;
    using Data.Models.Common;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class DrugClassViewModel : BaseViewModel
    {
        private int _drugClassId;
        private string _drugClassName;

        public int DrugClassId
        {
            get => _drugClassId;
            set => SetProperty(ref _drugClassId, value);
        }

        public string DrugClassName
        {
            get => _drugClassName;
            set => SetProperty(ref _drugClassName, value);
        }

        public async Task<List<DrugSummarySearchInfo>> GetDrugSummaryByClass()
        {
            // The earlier busy flag is saved and restored in finally, so a caller that was already
            // busy stays busy, and the flag is reset even when the fetch throws.
            var currentIsBusy = IsBusy;
            try
            {
                IsBusy = true;
                ActivityText = "Getting Drug Summaries...";
                var results = await App.RentarelNetDataAccess.GetDrugSummaryByClassIdAsync(DrugClassId);
                return results;
            }
            finally
            {
                IsBusy = currentIsBusy;
            }
        }
    }
}
