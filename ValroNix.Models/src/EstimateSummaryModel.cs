/*
 * Gives a list-oriented view of an estimate. It carries EstimateModel's rates and totals plus
 * photo, note, contact and part counts, invoice state and number, project and site names, and
 * flags for tech commissions, export buttons and the work-file workflow. All of these are plain
 * stored fields, so counts and flags reflect whatever filled them and are not derived from the
 * related objects carried here.
 */
using ValroNix.Models.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class EstimateSummaryModel
    {
        public int Id { get; set; }

        public int AccountId { get; set; }

        /// <summary>
        /// VehicleId is a plain int here but nullable in EstimateModel, so this view can show a
        /// missing vehicle only as some int value such as 0.
        /// </summary>
        public int VehicleId { get; set; }

        public VehicleModel Vehicle { get; set; }

        public int? PrimaryContactId { get; set; }

        public ContactModel PrimaryContact { get; set; }

        public int? InvoiceId { get; set; }
      
        public int PhotoCount { get; set; }

        public int NoteCount { get; set; }

        public int ContactCount { get; set; }

        public EstimateStatusType Status { get; set; }

        public bool IsLocked { get; set; }

        public int? RateMatrixId { get; set; }

        public double? LaborRate { get; set; }

        public double? PaintLaborRate { get; set; }

        public double? TaxRate { get; set; }

        public double? TaxRateLabor { get; set; }
       
        public bool? TaxLabor { get; set; }

        public double? PMRate { get; set; }

        public double? TotalLaborHours { get; set; }

        public double? TotalReplLaborHours { get; set; }

        public double? TotalPaintLaborHours { get; set; }

        public double? TotalPricePaintLabor { get; set; }

        public double? TotalPriceLabor { get; set; }

        public double? TotalPriceParts { get; set; }

        public double? TotalPriceRentarel { get; set; }

        public double? TotalPrice { get; set; }

        public double? TotalPriceWithTax { get; set; }

        public double? FullVehiclePrice { get; set; }

        public int Supplement { get; set; }

        /// <summary>
        /// Supplement and SupplementDisplay are separate ints, and nothing here derives one from
        /// the other.
        /// </summary>
        public int SupplementDisplay { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public int? ProjectId { get; set; }

        public int? SiteId { get; set; }

        public double? RepairOperationRENTARELAddTotalPrice { get; set; }

        public int? TotalPartCount { get; set; }

        public string ProjectName { get; set; }

        public string SiteName { get; set; }

        public ROStatusType? ROStatus { get; set; }

        public CommissionType CommissionType { get; set; }

        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// HasInvoice, IsInvoicePaid and InvoiceNumber are independent fields, so a true HasInvoice
        /// is not checked against InvoiceId or InvoiceNumber being set.
        /// </summary>
        public bool HasInvoice { get; set; }

        public bool IsInvoicePaid { get; set; }

        public int? InvoiceNumber { get; set; }
        
        public bool HasTechCommissions { get; set; }

        // Insurance related
        public int? InsuranceId { get; set; }

        [StringLength(500)]
        public string SignatureUrl { get; set; }

        public bool ShowExportButtons { get; set; }
      
        public WorkFileSubmitWorkflowType WorkFileSubmitWorkflow { get; set; }
    }
}
