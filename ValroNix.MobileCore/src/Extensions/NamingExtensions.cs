using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.MobileCore.ViewModels.Vehicles;
using System.Collections.Generic;
using System.Linq;

namespace ValroNix.MobileCore.Extensions
{
    /// <summary>
    /// Display names for panel sides; values other than Left and Right give an empty string.
    /// </summary>
    public static class PanelLocationTypeExtensions
    {
        public static string GetName(this PanelLocationType plt)
        {

            switch (plt)
            {
                case PanelLocationType.Left:
                    return "Left";
                case PanelLocationType.Right:
                    return "Right";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// A null side gives an empty string.
        /// </summary>
        public static string GetName(this PanelLocationType? plt)
        {
            if (plt.HasValue == false)
                return string.Empty;

            return GetName(plt.Value);
        }

        public static string Abbreviation(this PanelLocationType plt)
        {

            switch (plt)
            {
                case PanelLocationType.Left:
                    return "L";
                case PanelLocationType.Right:
                    return "R";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// A null side gives an empty string.
        /// </summary>
        public static string Abbreviation(this PanelLocationType? plt)
        {
            if (plt.HasValue == false)
                return string.Empty;

            return Abbreviation(plt.Value);
        }


    }

    public static class EstimateItemExtensions
    {

        /// <summary>
        /// True only when a positive RENTAREL id and a positive total price are both present.
        /// </summary>
        public static bool HasRENTARELOperation(this EstimateItem estimateItem)
        {
            return estimateItem.RepairOperationRENTARELId.HasValue && estimateItem.RepairOperationRENTARELId.Value > 0 && estimateItem.RepairOperationRENTARELTotalPrice.HasValue && estimateItem.RepairOperationRENTARELTotalPrice.Value > 0;
        }

        public static bool HasREPLOperation(this EstimateItem estimateItem)
        {
            // Needs a positive id, a positive count and a non-null operation; any one missing
            // gives false.
            return estimateItem.RepairOperationREPLId.HasValue && estimateItem.RepairOperationREPLId.Value > 0 && estimateItem.RepairOperationREPLCount > 0 && estimateItem.RepairOperationREPL != null;

        }

        public static bool HasRIOperation(this EstimateItem estimateItem)
        {
            return estimateItem.RepairOperationRIId.HasValue && estimateItem.RepairOperationRIId.Value > 0 && estimateItem.RepairOperationRICount > 0 && estimateItem.RepairOperationRI != null;

        }

    }

    public static class TechAssignmentExtensions
    {
        /// <summary>
        /// Full vehicle price plus every RENTAREL, REPL and RI price, with a missing price counted as 0.
        /// Example: full price off, PDRs of 100 and null, one REPL of 50 gives 150.
        /// </summary>
        public static double CalculateTotalPanelPrice(this TechAssignment panelSelection)
        {
            // A null assignment adds nothing to a total.
            if (panelSelection == null)
                return 0.0;

            return (panelSelection.FullVehiclePrice ? panelSelection.FullVehiclePriceValue : 0.0) +
                panelSelection.TechAssignmentPDRs.Sum(rentarel => rentarel.Price ?? 0) +
                panelSelection.TechAssignmentREPLs.Sum(repl => repl.Price ?? 0) +
                panelSelection.TechAssignmentRIs.Sum(ri => ri.Price ?? 0);
        }

        public static double CalculateTotalPanelPrice(this IEnumerable<TechAssignment> panelSelections)
        {
            if (panelSelections == null)
                return 0.0;

            return panelSelections.Sum(x => x.CalculateTotalPanelPrice());
        }

        public static void SetRENTARELPrice(this TechAssignment techAssignment, IEnumerable<EstimateItem> estimateItems)
        {
            // Returns without changes when the assignment or its RENTAREL list is null.
            if (techAssignment?.TechAssignmentPDRs == null)
                return;

            foreach (var rentarel in techAssignment.TechAssignmentPDRs)
            {
                // Takes the first estimate item with the same RENTAREL id; PDRs with no match keep
                // their price.
                var match = estimateItems.FirstOrDefault(ei => rentarel.RepairOperationRENTARELId == ei.RepairOperationRENTARELId);
                if (match != null)
                {
                    // The price is the RENTAREL total plus the add-on total, each counting as 0 when
                    // missing.
                    rentarel.Price = match.RepairOperationRENTARELTotalPrice.GetValueOrDefault(0) + match.RepairOperationAddTotalPrice.GetValueOrDefault(0);
                }
            }
        }
    }
}
