/*
 * Read-only identity and name of a drug class.
 */
namespace ValroNix.Core.Data.Models.Common.Interfaces
{
    public interface IDrugClass
    {
        int DrugClassId { get; }
        string ClassName { get; }
    } 
}
