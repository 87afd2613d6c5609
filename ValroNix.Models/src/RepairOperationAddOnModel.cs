using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// One add-on applied to a repair, priced from the matrix add-on it links to.
    /// </summary>
    public class RepairOperationAddOnModel : BaseModel
    {
        public override int Id { get; set; }
        public int RepairOperationAddId { get; set; }
        public int RateMatrixAddOnId { get; set; }
        public RateMatrixAddOnModel RateMatrixAddOn { get; set; }
        public int Supplement { get; set; }

        public double? TotalPrice { get; set; }

        /// <summary>
        /// When the RENTAREL price is overridden by conventional repair or push to paint, total stays 0.
        /// Example: multiplier 0.25 on a 200 base gives 50, capped at 40 by a panel max of 40, then
        /// 10% off gives 36.
        /// </summary>
        public static double TotalPriceCalc(double rateMatrixAddOnValue, bool isMultiplier, double rentarelBasePrice, double? maxPanelValue, bool isPriceOverrideConventionalOrPushToPaint, double rentarelDiscountAmount, double rentarelDiscountPercent)
        {
            double total = 0;

            if (!isPriceOverrideConventionalOrPushToPaint) // RENTAREL price is not overridden
            {

                if (isMultiplier)
                {
                    total = rateMatrixAddOnValue * rentarelBasePrice;
                }
                else
                {
                    total = rateMatrixAddOnValue;
                }

                if (maxPanelValue.HasValue)
                {
                    if (total > maxPanelValue.Value)
                        total = maxPanelValue.Value;
                }
            }

            // A fixed discount amount turns off the percent discount here. The amount itself is
            // never subtracted from the add-on.
            var rentarelDiscountPercentCalc = rentarelDiscountAmount > 0 ? 0 : rentarelDiscountPercent;

            total -= (total) * (rentarelDiscountPercentCalc / 100);
            return Math.Round(total, 2);
        }
    }
}
