/*
 * Carries the editable fields of an existing account, with limits set only by DataAnnotations
 * attributes. Unlike AccountAddModel it has no Email or Password. It holds a second,
 * Current-prefixed set of address fields, alongside availability, FedId and commission values.
 */
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class AccountUpdateModel
    {
        [Required]
        [StringLength(250)]
        public string FirstName { get; set; }

        [Required]
        [StringLength(250)]
        public string LastName { get; set; }

        [StringLength(250)]
        public string CompanyName { get; set; }

        [StringLength(250)]
        public string Address1 { get; set; }

        [StringLength(250)]
        public string Address2 { get; set; }

        [StringLength(250)]
        public string City { get; set; }

        [StringLength(250)]
        public string State { get; set; }

        [StringLength(10)]
        public string Zip { get; set; }

        [StringLength(10)]
        public string CountryCode { get; set; }

        /// <summary>
        /// The Current-prefixed fields repeat the limits of Address1 through CountryCode: 250
        /// characters, or 10 for Zip and CountryCode. A value valid in one set is therefore valid
        /// in the other.
        /// </summary>
        [StringLength(250)]
        public string CurrentAddress1 { get; set; }

        [StringLength(250)]
        public string CurrentAddress2 { get; set; }

        [StringLength(250)]
        public string CurrentCity { get; set; }

        [StringLength(250)]
        public string CurrentState { get; set; }

        [StringLength(10)]
        public string CurrentZip { get; set; }

        [StringLength(10)]
        public string CurrentCountryCode { get; set; }

        [StringLength(25)]
        public string CellPhone { get; set; }

        [StringLength(25)]
        public string OtherPhone { get; set; }

        public int? UserClassificationId { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        /// <summary>
        /// Available is a plain bool, so it reads false when never assigned.
        /// </summary>
        public bool Available { get; set; }

        public string FedId { get; set; }

        public double? CommissionPercent { get; set; }

        public int? OwnerAccountId { get; set; }
    }
}
