/*
 * Holds one RI part line with labor hours and quantity. Static helpers compute its hours, labor
 * price and total, each multiplied by quantity and rounded to two decimals, and
 * IndividualTotalPrice splits the stored TotalPrice per unit. TotalPricePartsCalc returns 0 for
 * every quantity, and TotalPriceCalc takes no part price, so the total comes from labor alone.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RepairOperationRIPartModel : BaseModel
    {
        public override int Id { get; set; }
        public int RepairOperationRIId { get; set; }
        public int? PartId { get; set; }
        public PartModel Part { get; set; }

        [StringLength(250)]
        public string Name { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }

        public double LaborHours { get; set; }

        public int Quantity { get; set; }

        public int Supplement { get; set; }

        /// <summary>
        /// Follows the same rule as the REPL part: the per-unit value is used only when TotalPrice
        /// and Quantity are both positive, and TotalPrice is returned as is otherwise.
        /// </summary>
        public double? IndividualTotalPrice // per quantity
        {
            get
            {
                double? price = TotalPrice;

                if (TotalPrice.HasValue)
                {
                    if (TotalPrice.Value > 0 && Quantity > 0)
                        price = Math.Round(TotalPrice.Value / Quantity, 2);
                }

                return price;
            }
        }

        public double? TotalLaborHours { get; set; }
        public double? TotalPriceLabor { get; set; }
        public double? TotalPrice { get; set; }

        public static double TotalPriceLaborHours(double laborHours, int quantity)
        {
            return Math.Round(laborHours * quantity, 2);
        }

        public static double TotalPriceLaborCalc(double laborHours, double laborRate, int quantity)
        {
            return Math.Round(laborHours * laborRate * quantity, 2);
        }

        public static double TotalPricePartsCalc(int quantity)
        {
            return Math.Round(0d * quantity, 2);
        }

        /// <summary>
        /// Unlike REPL parts, labor here is multiplied by quantity. Example: 1.5 hours at 40 for 3
        /// parts gives 180.
        /// </summary>
        public static double TotalPriceCalc(double laborHours, double laborRate, int quantity)
        {
            return Math.Round((laborHours * laborRate) * quantity, 2);
        }
    }
}
