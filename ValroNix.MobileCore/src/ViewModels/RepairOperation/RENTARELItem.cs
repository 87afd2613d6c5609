using ValroNix.MobileCore.ViewModels.Estimates;

namespace ValroNix.MobileCore.ViewModels.RepairOperation
{
    /// <summary>
    /// The RENTAREL line of a panel's repair operation, as the repository loads and saves it: the
    /// editable RepairOperationRENTARELItem under its repair-operation name.
    /// </summary>
    public class RENTARELItem : RepairOperationRENTARELItem
    {
    }
}
