/*
 * One section of a drug's full label, tied to a label id, ordered by SortOrder.
 */
namespace ValroNix.Core.Data.Models.Common.Interfaces
{
    public interface IFullLabelSection
    {
        int FullLabelSectionId { get; }
        int DrugLabelId { get; }
        string Code { get; }
        string Name { get; }
        string Url { get; }
        int SortOrder { get; }
    }
}
