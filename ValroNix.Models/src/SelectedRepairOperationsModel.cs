/*
 * Carries the repair operations picked for an estimate: an optional id for each operation kind,
 * lists of chosen item ids, and two flags for conventional body and paint.
 */
using ValroNix.Models.Enums;
using System;
using System.Collections.Generic;

namespace ValroNix.Models
{
    public class SelectedRepairOperationsModel
    {
        public int? RepairOperationRENTARELId { get; set; }
        public int? RepairOperationRIId { get; set; }
        /// <summary>
        /// The item id lists hold nullable ints, so an entry may be null.
        /// </summary>
        public IList<int?> RepairOperationRIItemIds { get; set; }
        public int? RepairOperationREPLId { get; set; }
        public IList<int?> RepairOperationREPLItemIds { get; set; }
        public IList<int?> REPLConventionalPaintPartIds { get; set; }
        public int? RepairOperationSUBLId { get; set; }

        public Boolean IncludeEstimateItemConventionalBody { get; set; }
        public Boolean IncludeEstimateItemConventionalPaint { get; set; }
    }
}
