/*
 * Shares most of QuoteModel's fields but carries no estimate list or sent date. In their place it
 * has ready-made vehicle display text, as one string and as a list. Name and SignatureUrl keep the
 * same 250 and 500 character limits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class QuoteSummaryModel : BaseModel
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
        public double? PerVehiclePrice { get; set; }
        public double? TotalPrice { get; set; }
        public string VehicleDisplay { get; set; }
        public IList<string> VehicleDisplays { get; set; }

        public DateTimeOffset CreatedDate { get; set; }
        [StringLength(500)]
        public string SignatureUrl { get; set; }
    }

}
