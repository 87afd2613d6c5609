using System.Linq;
using ValroNix.Core.Config;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Data.Models.Common
{
    /// <summary>
    /// A drug summary as the drug summary queries return it; also the row type of the compare,
    /// saved and class lists. The compare text reads "added" while the drug is in the comparison
    /// list.
    /// </summary>
    public class DrugSummarySearchInfo : IDrugSummaryInfo
    {
        public int DrugSummaryId { get; set; }
        public int DrugSummaryVersionId { get; set; }
        string _monographName;

        /// <summary>
        /// The lookup search gives no monograph name; the summary then goes by its generic name, as the
        /// other drug summary queries name it.
        /// </summary>
        public string MonographName { get => _monographName ?? GenericName; set => _monographName = value; }
        public string GenericName { get; set; }
        public string BrandNames { get; set; }

        public string SearchCompareText => App.CompareItems.Any(item => item.DrugSummaryId == DrugSummaryId)
            ? SearchResultsLabels.RemoveFromCompare
            : SearchResultsLabels.AddToCompare;
    }
}
