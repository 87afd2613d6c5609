/*
 * Declares request shapes for adding an account, adding a payment card, removing an account and
 * changing a password. Their limits are expressed only as DataAnnotations attributes, so a
 * validator must run for rules such as the 250-character names to apply. No class here checks its
 * own values.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class AccountAddModel
    {
        [Required]
        [StringLength(250)]
        public string FirstName { get; set; }

        [Required]
        [StringLength(250)]
        public string LastName { get; set; }

        [StringLength(250)]
        public string CompanyName { get; set; }

        [Required]
        [StringLength(250)]
        public string Email { get; set; }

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

        [StringLength(25)]
        public string CellPhone { get; set; }

        [StringLength(25)]
        public string OtherPhone { get; set; }

        [StringLength(10)]
        public string CountryCode { get; set; }

        public int? UserClassificationId { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        /// <summary>
        /// Password has neither Required nor StringLength, so annotation validation accepts null or
        /// any length.
        /// </summary>
        public string Password { get; set; }

        public int? OwnerAccountId { get; set; }
    }

    public class AccountCreditCardModel
    {
        [Required]
        [StringLength(250)]
        public string CardHolderName { get; set; }

        [Required]
        [StringLength(250)]
        public string CardType { get; set; }

        [Required]
        [StringLength(50)]
        public string CardNumber { get; set; }

        /// <summary>
        /// Has no Required attribute and is a non-nullable DateTime, so it holds DateTime.MinValue
        /// when unset, which IsExpired then reports as expired.
        /// </summary>
        public DateTime CardExpirationDate { get; set; }

        [Required]
        [StringLength(10)]
        public string CVV { get; set; }

        /// <summary>
        /// Compares against midnight at the start of today's local date. A card dated any time
        /// today is therefore not expired, and one dated any moment before that midnight is
        /// expired.
        /// </summary>
        public bool IsExpired
        {
            get
            {
                return (CardExpirationDate < DateTimeOffset.Now.Date);
            }
        }
    }

    public class AccountRemoveModel
    {
    }

    public class ChangePasswordModel
    {
        [Required]
        public string OldPassword { get; set; }

        [Required]
        public string NewPassword { get; set; }
    }
}
