/*
 * Copies an Estimate view model onto an EstimateModel, new or caller-supplied, normalising a
 * missing creation date and a zero vehicle id on the way. A null source leaves the target
 * untouched, so the one-argument Map then returns a default model.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Estimates
{
    using MobileCore.ViewModels.Estimates;
    using Models;
    using System;

    public class EstimateToEstimateModel : IMapToNew<Estimate, EstimateModel>, IMapToExisting<Estimate, EstimateModel>
    {
        public EstimateModel Map(Estimate source)
        {
            var target = new EstimateModel();
            if (source != null)
                Map(source, target);
            return target;
        }

        public void Map(Estimate source, EstimateModel target)
        {
            if (source == null)
                return;

            target.AccountId = source.AccountId;
            // A null CreatedDate becomes default(DateTimeOffset), the type's minimum value, rather
            // than null.
            target.CreatedDate = source.CreatedDate ?? default(DateTimeOffset);
            target.Id = source.EstimateId;
            // Zero is read as no vehicle: VehicleId 0 gives null, while 7 gives 7.
            target.VehicleId = source.VehicleId == 0 ? null : (int?)source.VehicleId;
            target.IsLocked = source.IsLocked;
            target.LaborRate = source.LaborRate;
            target.PaintLaborRate = source.PaintLaborRate;
            target.PMRate = source.PMRate;
            target.ProjectId = source.ProjectId;
            target.PrimaryContactId = source.PrimaryContactId;
            target.RateMatrixId = source.RateMatrixId;
            target.ROStatus = source.ROStatus;
            target.SiteId = source.SiteId;
            target.Status = source.Status;
            // The model's Supplement is filled from the view model's SupplementDisplay.
            target.Supplement = source.SupplementDisplay;
            target.TaxLabor = source.TaxLabor;
            target.TaxRate = source.TaxRate;
            target.TaxRateLabor = source.TaxRateLabor;
            target.TotalPrice = source.TotalPrice;
            target.TotalPriceWithTax = source.TotalPriceWithTax;
            target.FullVehiclePrice = source.FullVehiclePrice;

        }
    }
}
