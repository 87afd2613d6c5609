namespace ValroNix.MobileCore.ViewModels.Vehicles
{
    /// <summary>
    /// Marks the object that manages a panel's repair part items.
    /// </summary>
    public interface IRepairPanelPartManager
    {
    }
}
