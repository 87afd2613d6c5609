/*
 * Copies a TechCommissionModel's id, account id and commission percent onto a Commission view
 * model, new or existing. A null source leaves the target untouched.
 */
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Commissions {
    public class TechCommissionModelToCommission  : IMapToNew<TechCommissionModel, Commission>, IMapToExisting<TechCommissionModel, Commission> 
    {
        #region IMapToNew
        public Commission Map(TechCommissionModel source) {
            var target = new Commission();
            Map(source, target);
            return target;
        }
        #endregion

        #region IMapToExisting
        public void Map(TechCommissionModel source, Commission target) {
            if(source == null) {
                return;
            }
            target.Id = source.Id;
            target.AccountId = source.AccountId;
            // The commission percent is copied unscaled, with no conversion to a whole percentage.
            target.Percent = source.CommissionPercent;
        }
        #endregion
    }
}
