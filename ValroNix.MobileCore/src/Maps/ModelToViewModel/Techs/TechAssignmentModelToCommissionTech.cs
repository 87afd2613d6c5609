/*
 * Builds a CommissionTech view model from a TechAssignmentModel, new or existing, and takes the
 * tech's name and rate from the assigned account.
 */
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.Models;
using ValroNix.Models.Enums;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Techs
{
    public class TechAssignmentModelToCommissionTech : IMapToNew<TechAssignmentModel, CommissionTech>, IMapToExisting<TechAssignmentModel, CommissionTech>
    {
        public CommissionTech Map(TechAssignmentModel source)
        {
            var target = new CommissionTech();
            Map(source, target);
            return target;
        }

        public void Map(TechAssignmentModel source, CommissionTech target)
        {
            if (source == null)
            {
                return;
            }
            target.AccountId = source.AccountId;
            target.EstimateId = source.EstimateId;

            if (source.Account != null)
            {
                target.AccountFirstName = source.Account.FirstName;
                target.AccountLastName = source.Account.LastName;
                // The account's commission percent becomes the tech rate, or 0.0 when it is null.
                // With no account, the names and the rate are not set at all.
                target.TechRate = source.Account.CommissionPercent ?? 0.0;
            }
        }
    }
}
