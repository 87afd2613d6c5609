/*
 * A drug summary that also exposes its brand names.
 */
namespace ValroNix.Core.Data.Models.Common.Interfaces
{
    public interface IDrugSummaryInfo : IDrugSummary
    {
        string BrandNames { get; }
    }
}
