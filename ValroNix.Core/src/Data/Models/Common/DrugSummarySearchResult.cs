/*
 * Row types of the lookup search: drug summaries, drug classes and drug labels all implement
 * ILookupViewSearchResult, so one DrugSummarySearchResults list can hold all three. Each supplies
 * a heading, a subheading and a sort column, highlighted through SearchHelper when one is set,
 * plus two flags that tell the kinds apart.
 */
using System.Collections.Generic;
using SQLite;
using ValroNix.Core.Data.Models.Common.Interfaces;

namespace ValroNix.Core.Data.Models.Common
{
    /// <summary>
    /// A drug summary row of the lookup search.
    /// </summary>
    public class DrugSummarySearchResult : DrugSummarySearchInfo, ILookupViewSearchResult
    {
        /// <summary>
        /// Ignore keeps SQLite from mapping SearchHelper to a column.
        /// </summary>
        [Ignore]
        public SearchHelper SearchHelper { get; set; }
        public int Relevance { get; set; }

        /// <summary>
        /// With no SearchHelper, or when Highlight returns null, the plain name is shown.
        /// </summary>
        public string SearchHeading => SearchHelper?.Highlight(GenericName) ?? GenericName;
        public string SearchSubHeading => SearchHelper?.Highlight(BrandNames) ?? BrandNames;
        public string SortColumn => GenericName;

        /// <summary>
        /// A label row has both flags false, so these two flags alone tell the three kinds apart.
        /// </summary>
        public bool IsDrugSummary => true;
        public bool IsDrugClass => false;
    }

    public class DrugClassSearchResult : ILookupViewSearchResult, IDrugClass
    {
        public int DrugClassId { get; set; }
        public string DrugClass { get; set; }
        /// <summary>
        /// ClassName returns the same value as DrugClass.
        /// </summary>
        public string ClassName => DrugClass;
        [Ignore]
        public SearchHelper SearchHelper { get; set; }
        public int Relevance { get; set; }

        public string SearchHeading => SearchHelper?.Highlight(DrugClass) ?? DrugClass;
        /// <summary>
        /// A class has no brand names and no compare action, so both texts are empty strings.
        /// </summary>
        public string SearchSubHeading => "";
        public string SearchCompareText => "";
        public string SortColumn => DrugClass;

        public bool IsDrugSummary => false;
        public bool IsDrugClass => true;
    }

    public class DrugLabelSearchResult : ILookupViewSearchResult, IDrugLabel
    {
        public int DrugLabelId { get; set; }
        public int DrugLabelVersionId { get; set; }
        public string GenericName { get; set; }
        public string BrandName { get; set; }
        [Ignore]
        public SearchHelper SearchHelper { get; set; }
        public int Relevance { get; set; }

        public string SearchHeading => SearchHelper?.Highlight(GenericName) ?? GenericName;
        public string SearchSubHeading => SearchHelper?.Highlight(BrandName) ?? BrandName;
        public string SearchCompareText => "";
        public string SortColumn => GenericName;

        public bool IsDrugSummary => false;
        public bool IsDrugClass => false;
    }

    public class DrugSummarySearchResults
    {
        /// <summary>
        /// Results starts as an empty list, so a caller can add rows without a null check.
        /// </summary>
        public List<ILookupViewSearchResult> Results { get; set; } = new List<ILookupViewSearchResult>();
    }
}
