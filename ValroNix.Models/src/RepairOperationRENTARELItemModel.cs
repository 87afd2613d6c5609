/*
 * Holds one dent line of a RENTAREL operation. It references the matrix severity, size and price
 * cell, and carries oversize count, push-to-paint, conventional-repair, labor-only and discount
 * inputs. TotalPriceCalc turns these into a line total. RENTAREL and Combo lines start from a
 * manual Price or the matrix price plus oversize, then take one discount and never go below zero.
 * RI lines take a single cost source by priority and get no discount. Every result is rounded to
 * two decimals.
 */
using ValroNix.Models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// One dent line within a RENTAREL operation. Price, when set, overrides the matrix lookup.
    /// </summary>
    public class RepairOperationRENTARELItemModel : BaseModel
    {
        public override int Id { get; set; }
        public int RepairOperationRENTARELId { get; set; }
        public int? RateMatrixSeverityId { get; set; }
        public RateMatrixSeverityModel RateMatrixSeverity { get; set; }
        public int? RateMatrixSizeId { get; set; }
        public RateMatrixSizeModel RateMatrixSize { get; set; }
        public int? RateMatrixPriceId { get; set; }
        public RateMatrixPriceModel RateMatrixPrice { get; set; }

        /// <summary>
        /// Oversize is a count; the pricing multiplies it by the matrix's per-unit oversize price.
        /// </summary>
        public int Oversize { get; set; }
        public double? OversizeTotalPrice { get; set; }
        public bool IsPushToPaint { get; set; }
        public double? PushToPaintCost { get; set; }
        public bool IsConventionalRepair { get; set; }
        public bool IsLaborOnly { get; set; }
        public double? Price { get; set; }
        public double? LaborHours { get; set; }
        /// <summary>
        /// Only one discount is ever applied. Whenever DiscountAmount has a value, even 0,
        /// DiscountPercentage is ignored.
        /// </summary>
        public double? DiscountAmount { get; set; }
        public double? DiscountPercentage { get; set; }

        public int Supplement { get; set; }

        public double? TotalPriceLabor { get; set; }
        public double? TotalPrice { get; set; }

        public static double TotalPriceLaborCalc(bool isLaborOnly, double? laborHours, double laborRate, double? pushToPaintCost)
        {
            return Math.Round(0d, 2);
        }

        public static double TotalPricePaintLaborCalc(bool isLaborOnly, double? laborHours, double laborRate, double? pushToPaintCost)
        {
            return Math.Round(0d, 2);
        }

        /// <summary>
        /// The branches run only for RENTAREL, Combo and RI. Any other damage type returns 0.
        /// </summary>
        public static double TotalPriceCalc(DamageType typeOfDamage, bool isConventionalRepair, bool isLaborOnly, double? price, double? laborHours, double laborRate, bool isPushToPaint, double? pushToPaintCost, double rateMatrixPrice, double? rateMatrixOversizePrice, int oversize, double? discountAmount, double? discountPercentage) 
        {
            double total = 0;

            if (typeOfDamage == DamageType.RENTAREL || typeOfDamage == DamageType.Combo)
            {
                if (price.HasValue)
                {
                    total = price.Value;
                }
                else
                {
                    // Example: matrix price 100, oversize price 25 and oversize 2 give 100 + 50 =
                    // 150 before any discount. A null oversize price adds nothing.
                    total = rateMatrixPrice;

                    if (rateMatrixOversizePrice.HasValue)
                        total = total + (rateMatrixOversizePrice.Value * oversize);
                }

                // The amount takes precedence over the percentage whenever it has a value. With
                // neither set, the total is left as is.
                if (discountAmount.HasValue)
                {
                    total = total - discountAmount.GetValueOrDefault(0);
                }
                else if (discountPercentage.HasValue)
                {
                    // Example: 150 with 10 percent off gives 150 - 15 = 135.
                    total = total - (total * (discountPercentage.GetValueOrDefault(0) / 100));
                }

                // A fixed amount larger than the total would make it negative. This clamp holds it
                // at 0, so 40 with an amount of 50 gives 0.
                if (total < 0)
                    total = 0;
            }
            
            // On this path no discount is subtracted and the total is not clamped at zero.
            if (typeOfDamage == DamageType.RI)
            {
                if (price.HasValue)
                {
                    total = price.Value;
                }
                else
                {
                    // The first matching case sets the total: conventional repair gives 0, then a
                    // given push-to-paint cost, then labor hours times rate, and otherwise the
                    // matrix price. Example: labor only, 2.5 hours at 60 gives 150.
                    if (isConventionalRepair)
                    {
                        total = 0;
                    }
                    else if (pushToPaintCost.HasValue)
                    {
                        total = pushToPaintCost.GetValueOrDefault(0);
                    }
                    else if(isLaborOnly)
                    {
                        total = laborHours.GetValueOrDefault(0) * laborRate;
                    }
                    else
                    {
                        total = rateMatrixPrice;
                    }

                    // Inside this branch price is always null, so oversize is added unless the
                    // line is conventional or has IsPushToPaint set. The check uses the flag, not
                    // whether a push-to-paint cost was given.
                    if (isConventionalRepair == false && price.HasValue == false && isPushToPaint == false)
                    {
                        if (rateMatrixOversizePrice.HasValue)
                            total = total + (rateMatrixOversizePrice.Value * oversize);
                    }
                }
            }

            // Math.Round with no mode argument rounds exact midpoints to the even digit.
            return Math.Round(total, 2);
        }
    }
}
