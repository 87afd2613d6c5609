/*
 * Holds insurance claim details: company, claim and policy numbers, agent, loss type and date,
 * deductible and prepaid amount. Every field is optional, and the strings carry length limits.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class InsuranceModel : BaseModel
    {
        public override int Id { get; set; }

        [StringLength(250)]
        public string InsuranceCompany { get; set; }

        [StringLength(100)]
        public string ClaimNumber { get; set; }

        public DateTimeOffset? DateOfLoss { get; set; }

        /// <summary>
        /// Both money fields are nullable, so null means not given, which is different from 0.
        /// </summary>
        public double? Deductable { get; set; }

        public double? InsurancePrePaidAmount { get; set; }

        [StringLength(250)]
        public string PolicyNumber { get; set; }

        [StringLength(250)]
        public string InsuranceAgent { get; set; }

        [StringLength(100)]
        public string TypeOfLoss { get; set; }
    }
}
