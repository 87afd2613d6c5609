/*
 * Holds one drug summary item together with the user's drug summary section list, which is loaded
 * synchronously when the view model is built.
 */
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    public class DrugSummarySectionViewModel : BaseViewModel
    {
        public IDrugSummaryInfo DrugSummaryItem { get; set; }
        public List<DbLookupDrugSummarySection> Sections { get; private set; }

        public DrugSummarySectionViewModel(IDrugSummaryInfo drugSummaryItem)
        {
            DrugSummaryItem = drugSummaryItem;
            // The constructor blocks on `.Result` until the user's sections arrive, and a null
            // result becomes an empty list, so `Sections` is never null after construction.
            Sections = Task.Run(async () => await App.UserDataAccess.GetUserDrugSummarySections()).Result
                ?? new List<DbLookupDrugSummarySection> { };
        }
    }
}
