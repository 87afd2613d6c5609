/*
 * Identity, version and brand and generic names of a drug label.
 */
namespace ValroNix.Core.Data.Models.Common.Interfaces
{
    public interface IDrugLabel
    {
        int DrugLabelId { get; }
        int DrugLabelVersionId { get; }
        string BrandName { get; }
        string GenericName { get; }
    }
}
