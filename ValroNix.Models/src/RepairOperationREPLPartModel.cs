/*
 * Holds one replacement part on a REPL operation: price, body and paint labor hours, quantity,
 * part type and stored totals. Two static maps translate between short internal part-type codes
 * and external MileRo names. Static Calc helpers produce labor, paint, parts and overall figures,
 * each rounded to two decimals. IndividualTotalPrice derives a per-unit price from the stored
 * TotalPrice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RepairOperationREPLPartModel : BaseModel
    {
        /// <summary>
        /// These are the internal codes that GetRentarelInternalPartType returns and
        /// GetExternalMileRoPartType accepts.
        /// </summary>
        public const string PartTypeAftermarket = "A/M";
        public const string PartTypeRecycle = "RECY";
        public const string PartTypeOEM = "OE";

        /// <summary>
        /// Recycle, Reconditioned and Remanufactured all collapse to the recycle code. Mapping that
        /// code back always yields Recycle, so the other two names do not survive a round trip.
        /// </summary>
        public const string MileRoExternalAftermarket = "Aftermarket";
        public const string MileRoExternalOEM = "New";
        public const string MileRoExternalRecycle = "Recycle";
        public const string MileRoExternalReconditioned = "Reconditioned";
        public const string MileRoExternalRemanufactured = "Remanufactured";

        public override int Id { get; set; }
        public int RepairOperationREPLId { get; set; }
        public int? PartId { get; set; }
        public PartModel Part { get; set; }

        [StringLength(250)]
        public string Name { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }
        
        public double Price { get; set; }
        public double LaborHours { get; set; }
        public double? PaintLaborHours { get; set; }

        public string PartType { get; set; }

        public string KeyPartNumber { get; set; }
        
        public int Quantity { get; set; }

        public int Supplement { get; set; }

        /// <summary>
        /// The input is trimmed and then matched case-sensitively. Any unmatched name, including an
        /// empty one, returns string.Empty, and a null input throws at Trim.
        /// </summary>
        public static string GetRentarelInternalPartType(string mileRoExternalPartType)
        {
            mileRoExternalPartType = mileRoExternalPartType.Trim();
            switch (mileRoExternalPartType)
            {
                case MileRoExternalAftermarket:
                    return PartTypeAftermarket;
                case MileRoExternalOEM:
                    return PartTypeOEM;
                case MileRoExternalRecycle:
                case MileRoExternalReconditioned:
                case MileRoExternalRemanufactured:
                    return PartTypeRecycle;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// This map does not trim, so a code with surrounding spaces falls to default. A null code
        /// also reaches default and returns string.Empty.
        /// </summary>
        public static string GetExternalMileRoPartType(string rentarelInternalPartType)
        {
            switch (rentarelInternalPartType)
            {
                case PartTypeAftermarket:
                    return MileRoExternalAftermarket;
                case PartTypeOEM:
                    return MileRoExternalOEM;
                case PartTypeRecycle:
                    return MileRoExternalRecycle;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Splits TotalPrice across Quantity, so 100 over 3 gives 33.33. When TotalPrice is null,
        /// zero or negative, or Quantity is 0 or less, TotalPrice is returned unchanged.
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
        public double? TotalPaintLaborHours { get; set; }

        public double? TotalPriceLabor { get; set; }
        public double? TotalPricePaintLabor { get; set; }
        
        public double? TotalPriceParts { get; set; }

        public double? TotalPrice { get; set; }

        public static double TotalBodyLaborHoursCalc(double bodyLaborHours)
        {
            return Math.Round(bodyLaborHours, 2);
        }

        public static double TotalPaintLaborHoursCalc(double? paintLaborHours)
        {
            return Math.Round(paintLaborHours.GetValueOrDefault(0), 2);
        }

        /// <summary>
        /// Adds body and paint hours, with null paint hours counting as 0; 2 plus null gives 2.
        /// </summary>
        public static double TotalLaborHoursCalc(double bodyLaborHours, double? paintLaborHours)
        {
            return Math.Round(bodyLaborHours + paintLaborHours.GetValueOrDefault(0), 2);
        }

        /// <summary>
        /// Labor is hours times rate, and quantity does not scale it. Example: 1.5 hours at 50
        /// gives 75 for any quantity.
        /// </summary>
        public static double TotalPriceLaborCalc(double laborHours, double laborRate, int quantity)
        {
            return Math.Round(laborHours * laborRate, 2);
        }

        /// <summary>
        /// Null paint hours count as 0, and quantity does not scale the result, as with body labor.
        /// </summary>
        public static double TotalPricePaintLaborCalc(double? paintLaborHours, double paintLaborRate, int quantity)
        {
            return Math.Round(paintLaborHours.GetValueOrDefault(0) * paintLaborRate, 2);
        }

        /// <summary>
        /// Example: price 12.5 and quantity 4 give 50.
        /// </summary>
        public static double TotalPricePartsCalc(double price, int quantity)
        {
            return Math.Round(price * quantity, 2);
        }

        /// <summary>
        /// Only the part price is scaled by quantity; body and paint labor are added once. Example:
        /// price 20, quantity 2, 1 hour at 50 and 0.5 paint hours at 60 give 40 + 50 + 30 = 120.
        /// Rounding happens once on the sum.
        /// </summary>
        public static double TotalPriceCalc(double price, double laborHours, double laborRate, double paintLaborHours, double paintRate, int quantity)
        {
            double total = Math.Round((price * quantity) + (laborHours * laborRate) + (paintLaborHours * paintRate), 2);

            return total;
        }
    }
}
