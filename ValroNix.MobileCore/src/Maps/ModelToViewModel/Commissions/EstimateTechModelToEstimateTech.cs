/*
 * Copies an EstimateTechModel's account, contact, rate and role values onto an EstimateTech view
 * model, either a new one or one passed in.
 */
using ValroNix.MobileCore.ViewModels.Commissions;
using ValroNix.Models;
using ValroNix.Models.Enums;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Commissions
{
    public class EstimateTechModelToEstimateTech : IMapToNew<EstimateTechModel, EstimateTech>, IMapToExisting<EstimateTechModel, EstimateTech>
    {
        /// <summary>
        /// No null check is made before the call. A null source reaches the two-argument Map, which
        /// returns at once, so the result is a blank EstimateTech.
        /// </summary>
        public EstimateTech Map(EstimateTechModel source)
        {
            var target = new EstimateTech();
            Map(source, target);
            return target;
        }

        public void Map(EstimateTechModel source, EstimateTech target)
        {
            if (source == null)
            {
                return;
            }
            target.AccountId = source.AccountId;
            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.IsAssigned = source.IsAssigned;
            target.TechRate = source.TechRate;
            target.IsTechRatePercent = source.IsTechRatePercent;
            target.EmailAddress = source.EmailAddress;
            target.CellPhone = source.CellPhone;
            target.OtherPhone = source.OtherPhone;
            target.Role = source.ProjectSiteRoleType;
        }
    }
}
