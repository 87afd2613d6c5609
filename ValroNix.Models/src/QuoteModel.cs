/*
 * Carries a quote for a contact: its number and name, the estimates it groups, vehicle count,
 * per-vehicle and total prices, sent date, and invoiced and voided flags. Name and SignatureUrl
 * carry 250 and 500 character limits for data-annotation validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class QuoteModel : BaseModel
    {
        public override int Id { get; set; }
        public int Number { get; set; }
        [StringLength(250)]
        public string Name { get; set; }
        public int ContactId { get; set; }
        public ContactModel Contact { get; set; }
        public bool IsInvoiced { get; set; }
        public bool IsVoided { get; set; }
        public int VehicleCount { get; set; }
        /// <summary>
        /// Both prices are nullable, so a quote can keep either unset instead of holding zero.
        /// </summary>
        public double? PerVehiclePrice { get; set; }
        public double? TotalPrice { get; set; }
        public DateTimeOffset? SentDate { get; set; }

        public IList<EstimateModel> Estimates { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        [StringLength(500)]
        public string SignatureUrl { get; set; }
    }

}
