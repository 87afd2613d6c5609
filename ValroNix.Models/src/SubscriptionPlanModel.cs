/*
 * Describes a subscription plan: its name, price, trial length and monthly free estimate limits,
 * plus one flag for each area, screen or control the plan unlocks. Name and BraintreePlanId are
 * required and capped at 250 characters, while Description allows up to 2500.
 */
using ValroNix.Models.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    public class SubscriptionPlanModel : BaseModel
    {
        public override int Id { get; set; }

        [Required]
        [StringLength(250)]
        public string Name { get; set; }
        
        [StringLength(2500)]
        public string Description { get; set; }

        [Required]
        [StringLength(250)]
        public string BraintreePlanId { get; set; }

        public double Price { get; set; }
        /// <summary>
        /// Null means the plan sets no trial length.
        /// </summary>
        public int? TrialDays { get; set; }

        /// <summary>
        /// Both monthly values are nullable; null means the plan sets no limit or warning.
        /// </summary>
        public int? MonthlyFreeEstimatesLimit { get; set; }
        public int? MonthlyFreeEstimatesWarning { get; set; }

        /// <summary>
        /// Each Access flag defaults to false, so a new plan grants none of these features until it
        /// is set.
        /// </summary>
        public Boolean Access_Contacts { get; set; }
        
        /// <summary>
        /// Underscores in these flag names run from the area to the screen or list to the control,
        /// such as Estimates, then EstimateList, then RepairOrderStatus.
        /// </summary>
        public Boolean Access_Estimates { get; set; }
        public Boolean Access_Estimates_EstimateList_RepairOrderStatus { get; set; }
        public Boolean Access_Estimates_EstimateList_InvoiceStatus { get; set; }
        public Boolean Access_Estimates_EstimateList_MoreSettings { get; set; }

        public Boolean Access_Estimates_AddOrViewEstimates { get; set; }
        public Boolean Access_Estimates_EstimateListFilter_RepairOrderFilter { get; set; }
        public Boolean Access_Estimates_EstimateListFilter_ProjectSiteFilter { get; set; }

        public Boolean Access_Estimates_EstimateMenu_RepairOrderStatus { get; set; }
        public Boolean Access_Estimates_EstimateMenu_Invoice { get; set; }

        public Boolean Access_Estimates_PanelSelection_Inspection { get; set; }

        public Boolean Access_RepairOrders { get; set; }
        public Boolean Access_Projects { get; set; }
        public Boolean Access_Accounting { get; set; }

        public Boolean Access_AccountingHome_ReportLink { get; set; }
        public Boolean Access_Quotes { get; set; }
        public Boolean Access_Settings { get; set; }

        public Boolean Access_Settings_MyProfile_RaiseHand { get; set; }
        
        public Boolean Access_Settings_AppDefaults_InvoiceStartingNumber { get; set; }
        public Boolean Access_Settings_AppDefaults_QuoteStartingNumber { get; set; }

        public Boolean Access_TechAssignments { get; set; }
        
        public Boolean Access_Payables { get; set; }
    }
}
