/*
 * Pairs a recent-entry id with a drug summary id.
 */
namespace ValroNix.Core.Data.Models.Common.Interfaces
{
    public interface IRecentDrugSummary
    {
        int Id { get; }
        int DrugSummaryId { get; }
    }
}
