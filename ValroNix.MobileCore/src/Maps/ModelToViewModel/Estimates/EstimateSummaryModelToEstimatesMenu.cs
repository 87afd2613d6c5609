/*
 * Refreshes an existing EstimatesMenu view model from an estimate summary model; there is no
 * overload that creates one, so the caller supplies the target. Nested contact and vehicle objects
 * are updated in place when present and created through their own mappers otherwise. Rates and tax
 * values are copied as raw numbers, without the text fields the Estimate mappers build.
 */
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Estimates
{
    public class
        EstimateSummaryModelToEstimatesMenu :
            IMapToExisting<EstimateSummaryModel, EstimatesMenu>
    {
        public void Map(EstimateSummaryModel source, EstimatesMenu target)
        {
            // A null source returns before anything is written, so the menu keeps its previous
            // state.
            if (source == null)
                return;

            target.EstimateId = source.Id;
            target.AccountId = source.AccountId;
            target.VehicleId = source.VehicleId;
            target.PrimaryContactId = source.PrimaryContactId;
            // If source.PrimaryContact is null, an existing contact keeps its values and a missing
            // one becomes a blank Contact, because the contact mapper's null checks decide the
            // outcome.
            var modelToViewModel = new Contacts.ContactModelToContact();

            if (target.PrimaryContact == null)
                target.PrimaryContact = modelToViewModel.Map(source.PrimaryContact);
            else
                modelToViewModel.Map(source.PrimaryContact, target.PrimaryContact);

            target.PhotoCount = source.PhotoCount;
            target.ProjectId = source.ProjectId;
            target.ProjectName = source.ProjectName;
            target.NoteCount = source.NoteCount;
            target.ContactCount = source.ContactCount;
            target.Status = source.Status;
            target.IsLocked = source.IsLocked;
            target.RateMatrixId = source.RateMatrixId;
            target.LaborRate = source.LaborRate;
            target.PaintLaborRate = source.PaintLaborRate;
            target.PMRate = source.PMRate;
            target.TaxRate = source.TaxRate;
            target.TaxRateLabor = source.TaxRateLabor;
            // TaxLabor is copied as is, keeping a null, unlike the Estimate mappers, which turn a
            // null into false.
            target.TaxLabor = source.TaxLabor;
            target.TotalLaborHours = source.TotalLaborHours;
            target.TotalPaintLaborHours = source.TotalPaintLaborHours;
            target.TotalPriceLabor = source.TotalPriceLabor;
            target.TotalPriceParts = source.TotalPriceParts;
            target.TotalPrice = source.TotalPrice;
            target.TotalPriceWithTax = source.TotalPriceWithTax;
            target.SupplementDisplay = source.SupplementDisplay;
            target.CreatedDate = source.CreatedDate;
            target.SiteId = source.SiteId;
            target.SiteName = source.SiteName;
            // The menu's RENTAREL total is taken from the combined RENTAREL and add-on total, not from a
            // separate RENTAREL field.
            target.TotalPriceRentarel = source.RepairOperationRENTARELAddTotalPrice;
            target.TotalPartCount = source.TotalPartCount;
            target.ROStatus = source.ROStatus;
            target.HasInvoice = source.HasInvoice;
            target.InvoiceId = source.InvoiceId;
            target.InvoiceNumber = source.InvoiceNumber;
            target.FullVehiclePrice = source.FullVehiclePrice;

            // The vehicle follows the same pattern as the contact: a Vehicle already on the menu
            // is updated in place, otherwise a new one is created from source.Vehicle.
            var vehicleMapper =
                new Vehicles.VehicleModelToVehicle();

            if (target.Vehicle == null)
                target.Vehicle = vehicleMapper.Map(source.Vehicle);
            else
                vehicleMapper.Map(source.Vehicle, target.Vehicle);
        }
    }
}
