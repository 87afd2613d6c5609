/*
 * Copies a TechCommissionModel onto a TechCommission view model, new or existing, including the
 * panel count and the tech's name from the linked account.
 */
using ValroNix.MobileCore.ViewModels.Techs;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Techs
{
    public class TechCommissionModelToTechCommission : IMapToNew<TechCommissionModel, TechCommission>, IMapToExisting<TechCommissionModel, TechCommission>
    {
        #region IMapToNew
        public TechCommission Map(TechCommissionModel source)
        {
            var target = new TechCommission();
            Map(source, target);
            return target;
        }

        #endregion

        #region IMapToExisting
        public void Map(TechCommissionModel source, TechCommission target)
        {
            if (source == null)
            {
                return;
            }
            target.Id = source.Id;
            target.AccountId = source.AccountId;
            target.EstimateId = source.EstimateId;
            // The work-completed and commission percents are copied as they are, without the 0.0
            // default that TechCommissionModelToCommissionTech applies.
            target.WorkCompletedPercent = source.WorkCompletedPercent;
            target.CommissionPercent = source.CommissionPercent;
            target.PanelCount = source.PanelCount;

            // Without a linked account the name fields keep whatever the target already held.
            if(source.Account != null)
            {
                target.AccountFirstName = source.Account.FirstName;
                target.AccountLastName = source.Account.LastName;
            }
        }
        #endregion
    }
}
