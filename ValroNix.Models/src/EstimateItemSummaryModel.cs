/*
 * Gives a flattened view of an estimate line. It carries the same ids, prices, counts and totals
 * as EstimateItemModel, without the REPL and RI model objects or the calculation helpers, and adds
 * display names, panel location and PMRate. All totals here are stored values, so nothing
 * recomputes them when hours or rates on this object change.
 */
using ValroNix.Models.Enums;

namespace ValroNix.Models
{
    public class EstimateItemSummaryModel
    {
        public int Id { get; set; }

        public int EstimateId { get; set; }

        public int VehiclePanelId { get; set; }

        /// <summary>
        /// Operation ids are nullable while their counts are plain ints, so an absent operation
        /// reads as a null id with a count of 0.
        /// </summary>
        public int? RepairOperationRENTARELId { get; set; }

        public double? RepairOperationRENTARELTotalPrice { get; set; }
      
        public int? RepairOperationAddId { get; set; }

        public double? RepairOperationAddTotalPrice { get; set; }

        public int RepairOperationAddCount { get; set; }

        public int? RepairOperationREPLId { get; set; }

        public double? RepairOperationREPLTotalPrice { get; set; }

        public int RepairOperationREPLCount { get; set; }

        public int? RepairOperationRIId { get; set; }

        public double? RepairOperationRITotalPrice { get; set; }

        public int RepairOperationRICount { get; set; }

        public int? RepairOperationSUBLId { get; set; }

        public double? RepairOperationSUBLTotalPrice { get; set; }

        public string VehiclePanelName { get; set; }

        public string VehicleSectionAndPanelName { get; set; }

        /// <summary>
        /// Nullable here, unlike PanelLocationModel.Location, so a line can have no location.
        /// </summary>
        public PanelLocationType? VehiclePanelLocation { get; set; }

        public bool NoDamage { get; set; }

        public double? RepairBodyLaborHours { get; set; }

        public double? RepairPaintLaborHours { get; set; }

        public double? TotalPriceRepairBodyLabor { get; set; }

        public double? TotalPriceRepairPaintLabor { get; set; }

        public double? TotalLaborHours { get; set; }

        public double? TotalPaintLaborHours { get; set; }

        public double? TotalPriceLabor { get; set; }

        public double? TotalPricePaintLabor { get; set; }

        public double? TotalPriceParts { get; set; }

        public double? TotalPrice { get; set; }

        public int Supplement { get; set; }

        public double? LaborRate { get; set; }

        public double? PMRate { get; set; }
    }
}
