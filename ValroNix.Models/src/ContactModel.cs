/*
 * Describes a contact by name, company, classification, billing address and phones, optionally
 * linked to a project or site. Only FirstName and LastName are Required, so Email, unlike in
 * AccountAddModel, may be left empty.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class ContactModel : BaseModel
    {
        public override int Id { get; set; }

        [Required]
        [StringLength(250)]
        public string FirstName { get; set; }

        [Required]
        [StringLength(250)]
        public string LastName { get; set; }

        [StringLength(250)]
        public string CompanyName { get; set; }

        [StringLength(250)]
        public string Email { get; set; }

        public int? UserClassificationId { get; set; }

        /// <summary>
        /// UserClassificationName travels beside UserClassificationId as a separate value, and
        /// nothing here keeps the two consistent.
        /// </summary>
        public string UserClassificationName { get; set; }

        public int? ContactTypeId { get; set; }

        public int? ProjectId { get; set; }

        public int? SiteId { get; set; }

        public double? SalesCommissionPercent { get; set; }

        [StringLength(250)]
        public string BillingAddress1 { get; set; }

        [StringLength(250)]
        public string BillingAddress2 { get; set; }

        [StringLength(250)]
        public string BillingAddressCity { get; set; }

        [StringLength(250)]
        public string BillingAddressState { get; set; }

        [StringLength(10)]
        public string BillingAddressZip { get; set; }

        [StringLength(25)]
        public string PrimaryPhone { get; set; }

        [StringLength(25)]
        public string OtherPhone { get; set; }

        /// <summary>
        /// Discount and SalesCommissionPercent are nullable, so null stays distinct from zero.
        /// IsOneTime defaults to false.
        /// </summary>
        public double? Discount { get; set; }

        public bool IsOneTime { get; set; }
    }
}
