/*
 * Holds one SUBL line: a described item with a price and labor hours. TotalPriceCalc adds the
 * price to hours times the labor rate with no quantity, rounded to two decimals. Example: 80 plus
 * 2 hours at 45 gives 170.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RepairOperationSUBLItemModel : BaseModel
    {
        public override int Id { get; set; }
        public int RepairOperationSUBLId { get; set; }
        [StringLength(1000)]
        public string Description { get; set; }
        public double Price { get; set; }
        public double LaborHours { get; set; }
        public int Supplement { get; set; }

        public double? TotalPriceLabor { get; set; }
        public double? TotalPrice { get; set; }

        public static double TotalPriceCalc(double price, double laborHours, double laborRate)
        {
            return Math.Round(price + (laborHours * laborRate), 2);
        }

    }
}
