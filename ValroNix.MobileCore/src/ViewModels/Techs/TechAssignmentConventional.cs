/*
 * Holds a conventional repair type with an optional estimate item id and part id for a tech
 * assignment.
 */
using ValroNix.Models;
using ValroNix.Models.Enums;

namespace ValroNix.MobileCore.ViewModels.Techs
{
    public class TechAssignmentConventional
    {
        public ConventionalRepairType RepairType { get; set; }
        public int? EstimateItemId { get; set; }
        public int? RepairOperationREPLPartId { get; set; }
    }
}
