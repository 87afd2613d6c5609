/*
 * Contract for an entry in lookup search results: its headings, compare text, a sort key and
 * relevance score, and flags for whether it is a summary or class.
 */
namespace ValroNix.Core.Data.Models.Common.Interfaces
{
    public interface ILookupViewSearchResult
    {
        SearchHelper SearchHelper { get; set; }
        string SearchHeading { get; }
        string SearchSubHeading { get; }
        string SearchCompareText { get; }
        string SortColumn { get; }
        int Relevance { get; }

        bool IsDrugSummary { get; }
        bool IsDrugClass { get; }
    }
}
