/*
 * Holds one estimate line tied to a vehicle panel, with per-operation ids, prices and counts and
 * the labor and paint totals. The static helpers compute those totals from hours and rates without
 * touching instance state. They treat null inputs as zero and round to two decimals. Except for
 * TotalPaintSuppliesCalc, they return 0 unless the damage type is Conventional or Combo.
 */
using ValroNix.Models.Enums;

namespace ValroNix.Models
{
    public class EstimateItemModel : BaseModel
    {
        public override int Id { get; set; }

        public int EstimateId { get; set; }

        public int VehiclePanelId { get; set; }

        public int? RepairOperationAddId { get; set; }

        public double? RepairOperationAddTotalPrice { get; set; }

        public int RepairOperationAddCount { get; set; }
      
        public int? RepairOperationRENTARELId { get; set; }

        public double? RepairOperationRENTARELTotalPrice { get; set; }

        public int? RepairOperationREPLId { get; set; }

        public RepairOperationREPLModel RepairOperationREPL { get; set; }

        public double? RepairOperationREPLTotalPrice { get; set; }

        public int RepairOperationREPLCount { get; set; }

        public int? RepairOperationRIId { get; set; }

        public RepairOperationRIModel RepairOperationRI { get; set; }

        public double? RepairOperationRITotalPrice { get; set; }

        public int RepairOperationRICount { get; set; }

        public int? RepairOperationSUBLId { get; set; }

        public double? RepairOperationSUBLTotalPrice { get; set; }

        public bool NoDamage { get; set; }
      
        public bool? Blend { get; set; }

        public double? RepairBodyLaborHours { get; set; }

        public double? TotalPriceRepairBodyLabor { get; set; }

        public double? RepairPaintLaborHours { get; set; }

        public double? TotalPriceRepairPaintLabor { get; set; }

        public double? TotalLaborHours { get; set; }

        public double? TotalPriceLabor { get; set; }

        public double? TotalPaintLaborHours { get; set; }

        public double? TotalPricePaintLabor { get; set; }

        public double? TotalPriceParts { get; set; }

        public double? TotalPriceRepair { get; set; }

        public double? TotalPrice { get; set; }

        public int Supplement { get; set; }

        public int PhotoVehiclePanelCount { get; set; }

        public double? LaborRate { get; set; }

        public DamageType TypeOfDamage { get; set; }

        /// <summary>
        /// Adds body labor cost to paint cost, halving the paint part when blend is true, then
        /// rounds the sum once. Example: 2 h at 50 plus a blended 1.5 h at 60 gives 100 + 45 = 145.
        /// Because only the sum is rounded, the result can differ by a cent from adding the two
        /// separate helpers: 0.125 + 0.125 gives 0.25 here, but 0.12 + 0.12 from them.
        /// </summary>
        public static double TotalPriceRepairCalc(DamageType typeOfDamage, double? laborHours, double? laborRate, double? paintLaborHours, 
            double? paintLaborRate, bool? blend)
        {
            var total = 0.0;

            if (typeOfDamage == DamageType.Conventional || typeOfDamage == DamageType.Combo)
            {
                var laborCost = (laborHours ?? 0) * (laborRate ?? 0);

                var paintCost = (paintLaborHours ?? 0) * (paintLaborRate ?? 0);

                if (blend ?? false)
                {
                    paintCost = paintCost / 2;
                }

                // Math.Round with two digits uses banker's rounding, so an exact midpoint goes to
                // the even cent.
                total = System.Math.Round(laborCost + paintCost, 2);
            }

            return total;
        }

        /// <summary>
        /// Uses the same damage-type gate and rounding as the repair total, for body labor alone.
        /// For example, 3 h at 45 gives 135, while any other damage type gives 0 even with hours
        /// set.
        /// </summary>
        public static double TotalPriceRepairBodyLaborCalc(DamageType typeOfDamage, double? bodyLaborHours, double? bodyLaborRate)
        {
            var total = 0.0;

            if (typeOfDamage == DamageType.Conventional || typeOfDamage == DamageType.Combo)
            {
                total = System.Math.Round((bodyLaborHours ?? 0) * (bodyLaborRate ?? 0), 2);
            }
            return total;
        }

        /// <summary>
        /// Halves before rounding, so 1.25 h at a rate of 1, blended, gives 0.625, which rounds to
        /// 0.62.
        /// </summary>
        public static double TotalPriceRepairPaintLaborCalc(DamageType typeOfDamage, double? paintLaborHours, double? paintLaborRate, 
            bool? blend)
        {
            var total = 0.0;

            if (typeOfDamage == DamageType.Conventional || typeOfDamage == DamageType.Combo)
            {
                var paintLaborCost = (paintLaborHours ?? 0) * (paintLaborRate ?? 0);

                if (blend ?? false)
                {
                    paintLaborCost = paintLaborCost / 2;
                }

                total = System.Math.Round(paintLaborCost, 2);
            }
            return total;
        }

        /// <summary>
        /// Applies neither the damage-type check nor blend halving: a pmRate of 30 and 1.5 paint
        /// hours give 45 for any damage type.
        /// </summary>
        public static double TotalPaintSuppliesCalc(double? pmRate, double? paintHours)
        {          
            return System.Math.Round((pmRate ?? 0) * (paintHours ?? 0), 2);            
        }
    }
}
