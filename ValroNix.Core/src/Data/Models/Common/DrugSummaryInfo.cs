namespace ValroNix.Core.Data.Models.Common
{
    /// <summary>
    /// A drug summary built from a recent or saved item. It is a DrugSummarySearchInfo, so the
    /// compare list's edit and delete handlers treat it like the others.
    /// </summary>
    public class DrugSummaryInfo : DrugSummarySearchInfo
    {
    }
}
