/*
 * Describes a full estimate: its owning and writing accounts, vehicle, primary contact, status and
 * lock flag, the rates in force, the hour and price totals, and project, site, payment and
 * commission links. Related records appear as an id plus an optional loaded object, such as
 * VehicleId with Vehicle. The class neither keeps the two in step nor recomputes any total.
 */
using ValroNix.Models.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class EstimateModel : BaseModel
    {
        public override int Id { get; set; }

        public int AccountId { get; set; }

        public int? WrittenByAccountId { get; set; }

        public int? VehicleId { get; set; }

        public VehicleModel Vehicle { get; set; }

        public int? PrimaryContactId { get; set; }

        public ContactModel PrimaryContact { get; set; }

        public EstimateStatusType Status { get; set; }

        public EstimateExternalStatusType? ExternalStatus { get; set; }

        /// <summary>
        /// IsLocked is only a stored flag; nothing here stops the setters from changing a locked
        /// estimate.
        /// </summary>
        public bool IsLocked { get; set; }

        public int? RateMatrixId { get; set; }

        public double? LaborRate { get; set; }

        public double? PaintLaborRate { get; set; }

        public double? TaxRate { get; set; }

        public double? TaxRateLabor { get; set; }

        /// <summary>
        /// TaxLabor is nullable here but a plain bool in EstimateSettingsModel. A value copied from
        /// settings therefore always arrives non-null, while an estimate may still hold null.
        /// </summary>
        public bool? TaxLabor { get; set; }

        public double? PMRate { get; set; }

        public double? TotalLaborHours { get; set; }

        public double? TotalPaintLaborHours { get; set; }

        public double? TotalPriceLabor { get; set; }

        public double? TotalPricePaintLabor { get; set; }

        public double? TotalPriceParts { get; set; }

        public double? TotalPriceRentarel { get; set; }

        public double? TotalPriceSubl { get; set; }

        public double? TotalPrice { get; set; }

        public double? TotalPriceWithTax { get; set; }

        public double? FullVehiclePrice { get; set; }

        public double? PerVehiclePrice { get; set; }

        public double? TotalDiscountPrice { get; set; }

        public int Supplement { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public DateTimeOffset UpdatedDate { get; set; }

        public int? ProjectId { get; set; }

        public int? SiteId { get; set; }

        public SiteModel Site { get; set; }

        public ROStatusType? ROStatus { get; set; }

        public CommissionType CommissionType { get; set; }

        public PaymentType PaymentType { get; set; }

        public bool HasInvoice { get; set; }

        // Insurance related
        public int? InsuranceId { get; set; }

        [StringLength(500)]
        public string SignatureUrl { get; set; }
    }
}
