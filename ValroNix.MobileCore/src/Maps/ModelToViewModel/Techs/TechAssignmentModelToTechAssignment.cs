/*
 * Copies a TechAssignmentModel onto a TechAssignment view model and turns each kind of
 * repair-operation assignment into its own ReactiveList. Each call replaces every list on the
 * target with a new one, so mapping onto an existing TechAssignment discards the items it held
 * before rather than merging them.
 */
using AutoMapper;
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.Models;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Techs {
    public class TechAssignmentModelToTechAssignment : IMapToNew<TechAssignmentModel, TechAssignment>, IMapToExisting<TechAssignmentModel, TechAssignment> {
        #region IMapToNew
        public TechAssignment Map(TechAssignmentModel source) {
            var target = new TechAssignment();
            Map(source, target);
            return target;
        }

        #endregion

        #region IMapToExisting
        public void Map(TechAssignmentModel source, TechAssignment target) {
            if(source == null) {
                return;
            }
            target.Id = source.Id;
            target.AccountId = source.AccountId;
            target.EstimateId = source.EstimateId;
            target.FullVehiclePrice = source.FullVehiclePrice;
            // The RENTAREL entries go into TechAssignmentPDRs and keep only the repair operation
            // id, with no price.
            target.TechAssignmentPDRs = new ReactiveList<TechAssignmentRENTAREL>();
            // Entries whose repair operation is null are skipped. The RENTAREL, REPL and RI source
            // lists are not null-checked, so each must be present, even if empty.
            target.TechAssignmentPDRs.AddRange(source.TechAssignmentRENTARELModels.Where(ta => ta.RepairOperationRENTAREL != null)
                .Select(ta => new TechAssignmentRENTAREL { RepairOperationRENTARELId = ta.RepairOperationRENTARELId }));
            target.TechAssignmentREPLs = new ReactiveList<TechAssignmentREPL>();
            // Price comes from the linked part's TotalPriceLabor, and the null filter on the part
            // is what keeps this from dereferencing null. The RI list below follows the same
            // pattern.
            target.TechAssignmentREPLs.AddRange(source.TechAssignmentREPLModels.Where(ta => ta.RepairOperationREPLPart != null)
                .Select(ta => new TechAssignmentREPL { RepairOperationREPLPartId = ta.RepairOperationREPLPartId, Price = ta.RepairOperationREPLPart.TotalPriceLabor }));
            target.TechAssignmentRIs = new ReactiveList<TechAssignmentRI>();
            target.TechAssignmentRIs.AddRange(source.TechAssignmentRIModels.Where(ta=> ta.RepairOperationRIPart != null)
                .Select(ta => new TechAssignmentRI { RepairOperationRIPartId = ta.RepairOperationRIPartId, Price = ta.RepairOperationRIPart.TotalPriceLabor }));

            // Both conventional lists are created before the null check, so the target gets empty
            // lists rather than nulls when the source has no conventional models.
            target.TechAssignmentConventionalBodyItems = new ReactiveList<TechAssignmentConventional>();
            target.TechAssignmentConventionalPaintItems = new ReactiveList<TechAssignmentConventional>();

            if (source.TechAssignmentConventionalModels != null)
            {
                // One source list is split by RepairType: Body entries go to the body list and
                // Paint entries to the paint list, so an entry of neither type lands in neither
                // list. Each copy has its RepairType set by the branch, not read from the source.
                target.TechAssignmentConventionalBodyItems.AddRange(source.TechAssignmentConventionalModels.Where(ta => ta.RepairType == Models.Enums.ConventionalRepairType.Body)
                .Select(ta => new TechAssignmentConventional { EstimateItemId = ta.EstimateItemId, RepairOperationREPLPartId = ta.RepairOperationREPLPartId, RepairType = Models.Enums.ConventionalRepairType.Body }));

                target.TechAssignmentConventionalPaintItems.AddRange(source.TechAssignmentConventionalModels.Where(ta => ta.RepairType == Models.Enums.ConventionalRepairType.Paint)
                .Select(ta => new TechAssignmentConventional { EstimateItemId = ta.EstimateItemId, RepairOperationREPLPartId = ta.RepairOperationREPLPartId, RepairType = Models.Enums.ConventionalRepairType.Paint}));
            }
        }
        #endregion
    }
}
