/*
 * Converts a CommissionTech view model into a TechCommissionModel, either into a new instance or
 * into one the caller supplies, copying ids, the work completed percent and TechRate one for one.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Commissions
{
    using MobileCore.ViewModels.Commissions;
    using Models;

    public class CommissionTechToTechCommissionModel : IMapToNew<CommissionTech, TechCommissionModel>, IMapToExisting<CommissionTech, TechCommissionModel>
    {
        public TechCommissionModel Map(CommissionTech source)
        {
            var target = new TechCommissionModel();
            // A null source still yields a new model at its defaults, because the two-argument Map
            // returns before writing anything.
            Map(source, target);
            return target;
        }

        public void Map(CommissionTech source, TechCommissionModel target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.AccountId = source.AccountId;
            target.EstimateId = source.EstimateId;
            target.WorkCompletedPercent = source.WorkCompletedPercent;
            target.TechRate = source.TechRate;
        }
    }
}
