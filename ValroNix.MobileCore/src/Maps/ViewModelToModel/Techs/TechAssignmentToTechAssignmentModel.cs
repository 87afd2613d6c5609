/*
 * Builds a TechAssignmentModel from a TechAssignment view model. Besides the ids and vehicle
 * price, it turns three lists of assignment rows into model rows that carry only a repair
 * operation id, and merges body and paint items into one conventional list tagged with a repair
 * type. The class has the same two Map overloads as the other mappers but does not declare the
 * mapping interfaces. A null source gives a default model.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Techs
{
    using MobileCore.ViewModels.Techs;
    using Models;
    using System.Collections.Generic;
    using System.Linq;
    using Models.Enums;
    using Humanizer;
    using Extensions;

    public class TechAssignmentToTechAssignmentModel
    {
        public TechAssignmentModel Map(TechAssignment source)
        {
            var target = new TechAssignmentModel();
            Map(source, target);
            return target;
        }

        public void Map(TechAssignment source, TechAssignmentModel target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.AccountId = source.AccountId;
            target.EstimateId = source.EstimateId;
            target.FullVehiclePrice = source.FullVehiclePrice;
            // The RENTAREL, REPL and RI lists must not be null, because Select throws on a null source.
            target.TechAssignmentRENTARELModels = source.TechAssignmentPDRs.Select(ta => new TechAssignmentRENTARELModel { RepairOperationRENTARELId = ta.RepairOperationRENTARELId }).ToList();
            // Each row keeps only its part id; no other field of the source rows is carried over.
            target.TechAssignmentREPLModels = source.TechAssignmentREPLs.Select(ta => new TechAssignmentREPLModel { RepairOperationREPLPartId = ta.RepairOperationREPLPartId }).ToList();
            target.TechAssignmentRIModels = source.TechAssignmentRIs.Select(ta => new TechAssignmentRIModel { RepairOperationRIPartId = ta.RepairOperationRIPartId }).ToList();

            // The conventional list is replaced only when at least one of the two item lists has
            // entries; if both are null or empty the target's existing list is left as it was.
            if ((source.TechAssignmentConventionalBodyItems != null && source.TechAssignmentConventionalBodyItems.Any()) ||
                (source.TechAssignmentConventionalPaintItems != null && source.TechAssignmentConventionalPaintItems.Any()))
            {
                target.TechAssignmentConventionalModels = new List<TechAssignmentConventionalModel>();
                if (source.TechAssignmentConventionalBodyItems != null)
                {
                    // Body items are added first, then paint items, so two body items and one
                    // paint item give a list ordered Body, Body, Paint.
                    foreach (var techAssignment in source.TechAssignmentConventionalBodyItems)
                    {
                        // A missing EstimateItemId or REPL part id is stored as 0.
                        target.TechAssignmentConventionalModels.Add(new TechAssignmentConventionalModel()
                        {
                            EstimateItemId = techAssignment.EstimateItemId ?? 0,
                            RepairOperationREPLPartId = techAssignment.RepairOperationREPLPartId ?? 0,
                            RepairType = ConventionalRepairType.Body
                        });
                    }
                }
                if (source.TechAssignmentConventionalPaintItems != null)
                {
                    foreach (var paintItem in source.TechAssignmentConventionalPaintItems)
                    {
                        target.TechAssignmentConventionalModels.Add(new TechAssignmentConventionalModel()
                        {
                            EstimateItemId = paintItem.EstimateItemId ?? 0,
                            RepairOperationREPLPartId = paintItem.RepairOperationREPLPartId ?? 0,
                            RepairType = ConventionalRepairType.Paint
                        });
                    }
                }
            }
        }
    }
}
