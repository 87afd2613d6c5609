/*
 * Holds a fixed set of feature flags as static instances of a sealed class rather than enum
 * values, so each flag carries its string name. Each Value is "Access_" followed by the member
 * name, e.g. Estimates_EstimateMenu_Invoice gives "Access_Estimates_EstimateMenu_Invoice". Because
 * Value is used as a cache key, a new flag's string has to match the plan flag's name exactly,
 * character for character.
 */
namespace ValroNix.MobileCore.Constants
{
    /// <summary>
    /// A feature a subscription plan can grant. Value is the name of the plan's Access_ flag,
    /// which is also the key the flag is cached under when the user logs in.
    /// </summary>
    public sealed class SubscriptionAccess
    {
        /// <summary>
        /// Built once, when the type is first used. There is no Equals override, so two flags are
        /// equal only when they are the same instance; that works here because no other instances
        /// can be made.
        /// </summary>
        public static readonly SubscriptionAccess Contacts = new SubscriptionAccess("Access_Contacts");
        public static readonly SubscriptionAccess Estimates = new SubscriptionAccess("Access_Estimates");
        public static readonly SubscriptionAccess Estimates_EstimateList_RepairOrderStatus = new SubscriptionAccess("Access_Estimates_EstimateList_RepairOrderStatus");
        public static readonly SubscriptionAccess Estimates_EstimateList_MoreSettings = new SubscriptionAccess("Access_Estimates_EstimateList_MoreSettings");
        /// <summary>
        /// This member's name keeps the Access_ prefix that the other members leave out, but its
        /// Value still carries the prefix only once.
        /// </summary>
        public static readonly SubscriptionAccess Access_Estimates_AddOrViewEstimates = new SubscriptionAccess("Access_Estimates_AddOrViewEstimates");
        public static readonly SubscriptionAccess Estimates_EstimateListFilter_RepairOrderFilter = new SubscriptionAccess("Access_Estimates_EstimateListFilter_RepairOrderFilter");
        public static readonly SubscriptionAccess Estimates_EstimateListFilter_ProjectSiteFilter = new SubscriptionAccess("Access_Estimates_EstimateListFilter_ProjectSiteFilter");
        public static readonly SubscriptionAccess Estimates_EstimateMenu_RepairOrderStatus = new SubscriptionAccess("Access_Estimates_EstimateMenu_RepairOrderStatus");
        public static readonly SubscriptionAccess Estimates_EstimateMenu_Invoice = new SubscriptionAccess("Access_Estimates_EstimateMenu_Invoice");
        public static readonly SubscriptionAccess Estimates_PanelSelection_Inspection = new SubscriptionAccess("Access_Estimates_PanelSelection_Inspection");
        public static readonly SubscriptionAccess Projects = new SubscriptionAccess("Access_Projects");
        public static readonly SubscriptionAccess Accounting = new SubscriptionAccess("Access_Accounting");
        public static readonly SubscriptionAccess AccountingHome_ReportLink = new SubscriptionAccess("Access_AccountingHome_ReportLink");
        public static readonly SubscriptionAccess Quotes = new SubscriptionAccess("Access_Quotes");
        public static readonly SubscriptionAccess Settings = new SubscriptionAccess("Access_Settings");
        public static readonly SubscriptionAccess Settings_MyProfile_RaiseHand = new SubscriptionAccess("Access_Settings_MyProfile_RaiseHand");
        public static readonly SubscriptionAccess Settings_AppDefaults_InvoiceStartingNumber = new SubscriptionAccess("Access_Settings_AppDefaults_InvoiceStartingNumber");
        public static readonly SubscriptionAccess Settings_AppDefaults_QuoteStartingNumber = new SubscriptionAccess("Access_Settings_AppDefaults_QuoteStartingNumber");
        public static readonly SubscriptionAccess TechAssignments = new SubscriptionAccess("Access_TechAssignments");
        public static readonly SubscriptionAccess Payables = new SubscriptionAccess("Access_Payables");

        /// <summary>
        /// Private, so the static fields above are the only instances, and no flag can be built
        /// from an arbitrary string at run time.
        /// </summary>
        SubscriptionAccess(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Get-only and set once in the constructor, so a flag's name never changes after creation.
        /// </summary>
        public string Value { get; }
    }
}
