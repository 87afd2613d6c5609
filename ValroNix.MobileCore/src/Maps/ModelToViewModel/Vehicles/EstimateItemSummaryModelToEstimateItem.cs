/*
 * Copies an estimate item summary model onto the same EstimateItem view model used for full items,
 * adding VehiclePanelName. The single-argument Map creates a new item and defers to the
 * two-argument Map, which returns early on a null source. Repair operation ids, totals and counts
 * are copied one for one with no formatting.
 */
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles
{
    public class
        EstimateItemSummaryModelToEstimateItem :
            IMapToNew<EstimateItemSummaryModel, EstimateItem>,
            IMapToExisting<EstimateItemSummaryModel, EstimateItem>
    {
        public EstimateItem Map(EstimateItemSummaryModel source)
        {
            var entity = new EstimateItem();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(EstimateItemSummaryModel source, EstimateItem target)
        {
            if (source == null)
                return;

            // Repair hours, their text fields, Blend and PhotoVehiclePanelCount are not written,
            // so when an existing item is reused they keep whatever was set on it before.
            target.Id = source.Id;
            target.EstimateId = source.EstimateId;
            target.VehiclePanelId = source.VehiclePanelId;
            // The RENTAREL fields come before the add fields here, an order that has no effect
            // because each assignment is independent.
            target.RepairOperationRENTARELId = source.RepairOperationRENTARELId;
            target.RepairOperationRENTARELTotalPrice = source.RepairOperationRENTARELTotalPrice;
            target.RepairOperationAddId = source.RepairOperationAddId;
            target.RepairOperationAddTotalPrice = source.RepairOperationAddTotalPrice;
            target.RepairOperationAddCount = source.RepairOperationAddCount;
            target.RepairOperationREPLId = source.RepairOperationREPLId;
            target.RepairOperationREPLTotalPrice = source.RepairOperationREPLTotalPrice;
            target.RepairOperationREPLCount = source.RepairOperationREPLCount;
            target.RepairOperationRIId = source.RepairOperationRIId;
            target.RepairOperationRITotalPrice = source.RepairOperationRITotalPrice;
            target.RepairOperationRICount = source.RepairOperationRICount;
            target.RepairOperationSUBLId = source.RepairOperationSUBLId;
            target.RepairOperationSUBLTotalPrice = source.RepairOperationSUBLTotalPrice;
            target.NoDamage = source.NoDamage;
            target.TotalLaborHours = source.TotalLaborHours;
            target.TotalPaintLaborHours = source.TotalPaintLaborHours;
            target.TotalPriceLabor = source.TotalPriceLabor;
            target.TotalPricePaintLabor = source.TotalPricePaintLabor;
            target.TotalPriceParts = source.TotalPriceParts;
            target.TotalPrice = source.TotalPrice;
            target.LaborRate = source.LaborRate;
            target.Supplement = source.Supplement;
            target.VehiclePanelName = source.VehiclePanelName;
            target.TotalPriceRepairBodyLabor = source.TotalPriceRepairBodyLabor;
            target.TotalPriceRepairPaintLabor = source.TotalPriceRepairPaintLabor;
        }
    }
}
