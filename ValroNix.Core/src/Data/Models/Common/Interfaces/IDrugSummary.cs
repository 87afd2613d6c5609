/*
 * Identity, version, monograph name and generic name of a drug summary.
 */
namespace ValroNix.Core.Data.Models.Common.Interfaces
{
    public interface IDrugSummary
    {
        int DrugSummaryId { get; }
        int DrugSummaryVersionId { get; }
        string MonographName { get; }
        string GenericName { get; }
    }
}
