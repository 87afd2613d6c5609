/*
 * Turns an estimate summary model into the full Estimate view model, flattening the vehicle into
 * Make, Model, Vin and Year and building the primary contact through the contact mapper. The
 * single-argument Map creates an Estimate and reuses the two-argument Map, which returns early on
 * a null source. Nullable rates are turned into display strings with the current culture, next to
 * some raw rate values.
 */
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Estimates
{
    public class EstimateSummaryModelToEstimate : IMapToNew<EstimateSummaryModel, Estimate>,
        IMapToExisting<EstimateSummaryModel, Estimate>
    {
        public Estimate Map(EstimateSummaryModel source)
        {
            var entity = new Estimate();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(EstimateSummaryModel source, Estimate target)
        {
            if (source == null)
                return;

            // The summary's Id feeds EstimateId, while AccountId and VehicleId keep their names.
            target.EstimateId = source.Id;
            target.AccountId = source.AccountId;
            target.VehicleId = source.VehicleId;

            // Without a vehicle, the four vehicle fields are not written, so an existing target
            // keeps its earlier Make, Model, Vin and Year.
            if (source.Vehicle != null)
            {
                target.Make = source.Vehicle.Make;
                target.Model = source.Vehicle.Model;
                target.Vin = source.Vehicle.VIN;
                target.Year = source.Vehicle.Year;
            }

            target.PrimaryContactId = source.PrimaryContactId;

            // A fresh Contact is built each time, unlike the menu and quote mappers, which update
            // an existing one in place. The first and last names are also copied onto flat fields
            // for display.
            if (source.PrimaryContact != null)
            {
                var modelToViewModel = new Contacts.ContactModelToContact();
                target.PrimaryContact = modelToViewModel.Map(source.PrimaryContact);
                target.PrimaryContactFirstName = source.PrimaryContact.FirstName;
                target.PrimaryContactLastName = source.PrimaryContact.LastName;
            }
            else
            {
                // With no contact, the name fields are set to empty strings rather than null,
                // while PrimaryContact itself keeps its earlier value.
                target.PrimaryContactFirstName = string.Empty;
                target.PrimaryContactLastName = string.Empty;
            }

            target.PhotoCount = source.PhotoCount;
            target.ProjectId = source.ProjectId;
            target.ProjectName = source.ProjectName;
            target.Status = source.Status;
            target.IsLocked = source.IsLocked;
            // RateMatrixId and LaborRate are copied as raw values; PaintLaborRate and the tax
            // rates reach the view model only as the text fields below.
            target.RateMatrixId = source.RateMatrixId;
            target.LaborRate = source.LaborRate;
            // Labor rates are amounts an hour; tax rates arrive as fractions and are shown as
            // percentages, so 0.075 becomes "7.5". This uses the device culture, so the decimal
            // separator can differ by locale; a missing rate gives an empty field.
            target.LaborRateField = source.LaborRate.HasValue ? source.LaborRate.Value.ToString() : string.Empty;
            target.PaintLaborRateField = source.PaintLaborRate.HasValue ? source.PaintLaborRate.Value.ToString() : string.Empty;
            target.PMRateField = source.PMRate.HasValue ? source.PMRate.Value.ToString() : string.Empty;
            target.TaxRateField = source.TaxRate.HasValue ? (source.TaxRate.Value*100).ToString() : string.Empty;
            target.TaxRateLaborField = source.TaxRateLabor.HasValue ? (source.TaxRateLabor.Value*100).ToString() : string.Empty;
            // A null TaxLabor counts as false, so the view model only ever gets true or false
            // here.
            target.TaxLabor = source.TaxLabor.HasValue && source.TaxLabor.Value;
            target.PMRate = source.PMRate;
            target.TotalPaintLaborHours = source.TotalPaintLaborHours;
            target.TotalPrice = source.TotalPrice;
            target.TotalPriceWithTax = source.TotalPriceWithTax;
            target.TotalPriceRentarel = source.TotalPriceRentarel;
            target.TotalPriceParts = source.TotalPriceParts;
            target.TotalPriceLabor = source.TotalPriceLabor;
            target.TotalReplLaborHours = source.TotalReplLaborHours;
            target.TotalPricePaintLabor = source.TotalPricePaintLabor;
            target.FullVehiclePrice = source.FullVehiclePrice;
            target.SupplementDisplay = source.SupplementDisplay;
            target.CreatedDate = source.CreatedDate;
            target.SiteId = source.SiteId;
            target.SiteName = source.SiteName;
            // Copied under its own name, separately from TotalPriceRentarel, so the view model
            // carries both totals.
            target.RepairOperationRENTARELAddTotalPrice = source.RepairOperationRENTARELAddTotalPrice;
            target.ROStatus = source.ROStatus;
            target.CommissionType = source.CommissionType;
            target.PaymentType = source.PaymentType;
            target.HasInvoice = source.HasInvoice;
            target.InvoiceId = source.InvoiceId;
            target.InvoiceNumber = source.InvoiceNumber;
            target.HasTechCommissions = source.HasTechCommissions;
            target.ShowExportButtons = source.ShowExportButtons;
            target.WorkFileSubmitWorkflow = source.WorkFileSubmitWorkflow;
        }
    }
}
