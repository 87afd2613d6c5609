/*
 * Holds one account's profile, billing references, addresses, location, rates, numbering seeds and
 * subscription in a single flat object. The DataAnnotations attributes take effect only when a
 * validator or model binder checks the object; assigning a property does not enforce them. Two
 * pairs of properties share storage: AccountId reads and writes Id, and UserName reads and writes
 * UserEmail, so each pair always holds the same value.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class AccountModel : BaseModel
    {
        public override int Id { get; set; }

        public string UserId { get; set; }
        public bool IsTrial { get; set; }

        /// <summary>
        /// FirstName and LastName are the only members marked Required, so an account with empty
        /// names fails validation while every other field may be absent.
        /// </summary>
        [Required]
        [StringLength(250)]
        public string FirstName { get; set; }

        [StringLength(250)]
        [Required]
        public string LastName { get; set; }

        [StringLength(250)]
        public string BrainTreeCustomerId { get; set; }

        [StringLength(250)]
        public string BrainTreeCreditCardToken { get; set; }

        [StringLength(250)]
        public string CompanyName { get; set; }

        public string CompanyLogo { get; set; }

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

        [StringLength(25)]
        public string CellPhone { get; set; }

        [StringLength(25)]
        public string OtherPhone { get; set; }

        /// <summary>
        /// The classification id is nullable and its name is a separate plain string, so this class
        /// does not keep the two in step.
        /// </summary>
        public int? UserClassificationId { get; set; }
        public string UserClassificationName { get; set; }

        public int? RateMatrixId { get; set; }

        /// <summary>
        /// Rates are nullable, so null means no value was supplied, which is different from a
        /// stored rate of 0.
        /// </summary>
        public double? LaborRate { get; set; }

        public double? PaintLaborRate { get; set; }

        public double? TaxRate { get; set; }

        public double? TaxRateLabor { get; set; }

        public double? PMRate { get; set; }

        /// <summary>
        /// Unlike the nullable rates and seeds, this is a plain int and reads as 0 when never set.
        /// </summary>
        public int DaysUntilLateInvoice { get; set; }

        public int? InvoiceNumberSeed { get; set; }

        public int? QuoteNumberSeed { get; set; }

        public DateTimeOffset? InvoiceNumberUpdatedDate { get; set; }

        public DateTimeOffset? QuoteNumberUpdatedDate { get; set; }

        public bool TaxLabor { get; set; }

        public int? OwnerAccountId { get; set; }

        public AccountRoleType AccountRole { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable on their own, so either one may be missing while the
        /// other is set.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public bool Available { get; set; }

        /// <summary>
        /// The Current address fields mirror the address fields above with the same length limits,
        /// and nothing here copies one set into the other.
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

        public bool IsOwner { get; set; }
        public string FedId { get; set; }

        public int SubscriptionPlanId { get; set; }
        /// <summary>
        /// SubscriptionPlan is an object reference set independently of SubscriptionPlanId, so it
        /// may be null while the id is set.
        /// </summary>
        public SubscriptionPlanModel SubscriptionPlan { get; set; }

        public double? CommissionPercent { get; set; }

        public string UserEmail { get; set; }

        public bool RestrictEstimateVisibility { get; set; }

        /// <summary>
        /// Changes when the server wants the app to rebuild its main view for this user.
        /// </summary>
        public string UserStatusToken { get; set; }

        /// <summary>
        /// Other names for Id and UserEmail.
        /// </summary>
        public int AccountId { get { return Id; } set { Id = value; } }

        /// <summary>
        /// Because the two names share one value, whichever of UserName and UserEmail is assigned
        /// last decides it, for example during deserialization when both are present.
        /// </summary>
        public string UserName { get { return UserEmail; } set { UserEmail = value; } }

        public string DisplayName { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public string Status { get; set; }
        public string GeneralInfo { get; set; }
        public string MaskedPassword { get; set; }
        public int LanguageLCID { get; set; }
        public int DefaultIndex { get; set; }
    }
}
