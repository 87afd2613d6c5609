/*
 * Copies a TechCommission view model onto a TechCommissionModel, new or supplied: ids, the work
 * completed percent and the commission percent, each one for one with no scaling.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Techs
{
    using MobileCore.ViewModels.Techs;
    using Models;

    public class TechCommissionToTechCommissionModel : IMapToNew<TechCommission, TechCommissionModel>, IMapToExisting<TechCommission, TechCommissionModel>
    {
        public TechCommissionModel Map(TechCommission source)
        {
            var target = new TechCommissionModel();
            // A null source still yields a new model, left at its defaults by the early return
            // below.
            Map(source, target);
            return target;
        }

        public void Map(TechCommission source, TechCommissionModel target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.AccountId = source.AccountId;
            target.EstimateId = source.EstimateId;
            target.WorkCompletedPercent = source.WorkCompletedPercent;
            target.CommissionPercent = source.CommissionPercent;
        }
    }
}
