/*
 * Copies an estimate item model onto the EstimateItem view model, as a new instance or over an
 * existing one. Repair operation ids, totals and counts are copied one for one, and the two repair
 * labor hour values are also formatted as invariant-culture text. A null source gives a blank item
 * from the single-argument Map and no change from the two-argument one.
 */
using System.Globalization;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles
{
    public class
        EstimateItemModelToEstimateItem : IMapToNew<EstimateItemModel, EstimateItem>,
            IMapToExisting<EstimateItemModel, EstimateItem>
    {
        public EstimateItem Map(EstimateItemModel source)
        {
            var entity = new EstimateItem();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(EstimateItemModel source, EstimateItem target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.EstimateId = source.EstimateId;
            target.VehiclePanelId = source.VehiclePanelId;
            target.RepairOperationAddId = source.RepairOperationAddId;
            target.RepairOperationAddTotalPrice = source.RepairOperationAddTotalPrice;
            target.RepairOperationAddCount = source.RepairOperationAddCount;
            target.RepairOperationRENTARELId = source.RepairOperationRENTARELId;
            target.RepairOperationRENTARELTotalPrice = source.RepairOperationRENTARELTotalPrice;
            target.RepairOperationREPLId = source.RepairOperationREPLId;
            target.RepairOperationREPLTotalPrice = source.RepairOperationREPLTotalPrice;
            target.RepairOperationREPLCount = source.RepairOperationREPLCount;
            target.RepairOperationRIId = source.RepairOperationRIId;
            target.RepairOperationRITotalPrice = source.RepairOperationRITotalPrice;
            target.RepairOperationRICount = source.RepairOperationRICount;
            target.RepairOperationSUBLId = source.RepairOperationSUBLId;
            target.RepairOperationSUBLTotalPrice = source.RepairOperationSUBLTotalPrice;
            target.NoDamage = source.NoDamage;
            // The repair hours, their text fields, Blend and PhotoVehiclePanelCount come only from
            // this mapper; the summary-item mapper that fills the same EstimateItem type leaves
            // them alone.
            target.RepairBodyLaborHours = source.RepairBodyLaborHours;
            // The ?. operator yields null, not an empty string, when the hours are missing. A
            // value of 1.5 hours becomes "1.5", with a dot, on any device locale.
            target.RepairBodyLaborHoursField = source.RepairBodyLaborHours?.ToString(CultureInfo.InvariantCulture);
            target.RepairPaintLaborHours = source.RepairPaintLaborHours;
            target.RepairPaintLaborHoursField = source.RepairPaintLaborHours?.ToString(CultureInfo.InvariantCulture);
            // A null Blend is treated as false.
            target.Blend = source.Blend ?? false;
            target.TotalPriceRepairBodyLabor = source.TotalPriceRepairBodyLabor;
            target.TotalPriceRepairPaintLabor = source.TotalPriceRepairPaintLabor;
            // Total hours and prices are copied as the model provides them; nothing is summed or
            // recomputed here.
            target.TotalLaborHours = source.TotalLaborHours;
            target.TotalPaintLaborHours = source.TotalPaintLaborHours;
            target.TotalPriceLabor = source.TotalPriceLabor;
            target.TotalPricePaintLabor = source.TotalPricePaintLabor;
            target.TotalPriceParts = source.TotalPriceParts;
            target.TotalPrice = source.TotalPrice;
            target.LaborRate = source.LaborRate;
            target.Supplement = source.Supplement;
            target.PhotoVehiclePanelCount = source.PhotoVehiclePanelCount;
        }
    }
}
