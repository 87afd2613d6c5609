/*
 * Represents a named price matrix whose AccountId is nullable, so a matrix need not belong to an
 * account. Its child lists hold add-ons, price cells, severities and sizes. Each price cell names
 * one severity, one size and a panel, so a price is found by those three keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class RateMatrixModel : BaseModel
    {
        public override int Id { get; set; }
        public int? AccountId { get; set; }
        [Required()]
        [StringLength(250)]
        public string Name { get; set; }
        [StringLength(250)]
        public string Type { get; set; }
        [StringLength(10)]
        public string CountryCode { get; set; }
        /// <summary>
        /// OversizePrice has the shape of the rateMatrixOversizePrice input of
        /// RepairOperationRENTARELItemModel.TotalPriceCalc, which multiplies it by an item's
        /// oversize count.
        /// </summary>
        public double? OversizePrice { get; set; }
        public IList<RateMatrixAddOnModel> AddOns { get; set; }
        public IList<RateMatrixPriceModel> Prices { get; set; }
        public IList<RateMatrixSeverityModel> Severities { get; set; }
        public IList<RateMatrixSizeModel> Sizes { get; set; }

        public DateTimeOffset? CreatedDate { get; set; }
        public DateTimeOffset? UpdatedDate { get; set; }
        public bool IsSoftDeleted { get; set; }
    }
}
