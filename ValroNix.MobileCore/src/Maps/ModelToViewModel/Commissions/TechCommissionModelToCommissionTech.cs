/*
 * Copies a TechCommissionModel onto a CommissionTech view model, new or existing, and fills in the
 * tech's name from the linked account when there is one.
 */
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.Models;
using ValroNix.Models.Enums;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Commissions
{
    public class TechCommissionModelToCommissionTech : IMapToNew<TechCommissionModel, CommissionTech>, IMapToExisting<TechCommissionModel, CommissionTech>
    {
        #region IMapToNew
        public CommissionTech Map(TechCommissionModel source)
        {
            var target = new CommissionTech();
            Map(source, target);
            return target;
        }
        #endregion

        #region IMapToExisting
        public void Map(TechCommissionModel source, CommissionTech target)
        {
            if (source == null)
            {
                return;
            }
            target.Id = source.Id;
            target.AccountId = source.AccountId;
            target.EstimateId = source.EstimateId;
            // A missing work-completed percent or tech rate becomes 0.0, so the view model holds a
            // number instead of null.
            target.WorkCompletedPercent = source.WorkCompletedPercent ?? 0.0;
            target.TechRate = source.TechRate ?? 0.0;
            target.IsTechRatePercent = source.IsTechRatePercent;

            // With no linked account the name fields are left as they were, so a reused target
            // keeps its old name.
            if (source.Account != null)
            {
                target.AccountFirstName = source.Account.FirstName;
                target.AccountLastName = source.Account.LastName;
            }
        }
        #endregion
    }
}
