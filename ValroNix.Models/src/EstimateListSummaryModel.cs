/*
 * Flattens one estimate into a list row by holding names and values from its author, vehicle,
 * primary contact, project and site as plain strings and numbers. Only ids and flat values are
 * held, with no object references, so each row stands on its own. The nullable ids mark links that
 * may be absent, while VehicleId and AccountId are plain ints.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class EstimateListSummaryModel : BaseModel
    {
        public override int Id { get; set; }

        public int AccountId { get; set; }
        public int? WrittenByAccountId { get; set; }
        public int VehicleId { get; set; }
        public int? PrimaryContactId { get; set; }
        public int? ProjectId { get; set; }
        public int? SiteId { get; set; }
        public int? InvoiceNumber { get; set; }

        public string WrittenByAccountFirstName { get; set; }
        public string WrittenByAccountLastName { get; set; }
        public string VehicleVin { get; set; }
        public string VehicleMake { get; set; }
        public string VehicleModel { get; set; }
        /// <summary>
        /// VehicleYear is held as a string, not a number.
        /// </summary>
        public string VehicleYear { get; set; }
        public string VehicleJobNumber { get; set; }
        public string VehicleStock { get; set; }
        public string PrimaryContactFirstName { get; set; }
        public string PrimaryContactLastName { get; set; }
        public string PrimaryContactCompanyName { get; set; }
        public string ProjectName { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// TotalPrice and TotalPriceWithTax are separate nullable values, and this class does not
        /// derive one from the other.
        /// </summary>
        public double? TotalPrice { get; set; }
        public double? TotalPriceWithTax { get; set; }
        public bool IsLocked { get; set; }

        /// <summary>
        /// Supplement and SupplementDisplay are two independent ints, and no relation between them
        /// is computed here.
        /// </summary>
        public int Supplement { get; set; }
        public int SupplementDisplay { get; set; }

        /// <summary>
        /// ROStatus is nullable while Status is not, so a row may have no repair order status but
        /// always has an estimate status.
        /// </summary>
        public ROStatusType? ROStatus { get; set; }
        public EstimateStatusType Status { get; set; }

        public DateTimeOffset CreatedDate { get; set; }
        public bool HasInvoice { get; set; }
        public bool IsInvoicePaid { get; set; }
        /// <summary>
        /// AssignedTechs is a single string rather than a list.
        /// </summary>
        public string AssignedTechs { get; set; }
        public bool HasPayableInvoices { get; set; }
    }
}
