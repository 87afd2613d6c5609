/*
 * Holds two mappers: one turns a full estimate model into the Estimate view model, the other
 * copies a list-row summary into EstimateListSummary. Each single-argument Map creates the target
 * and hands off to the two-argument Map, which returns early on a null source. The estimate mapper
 * flattens the vehicle and primary contact and formats rate numbers as invariant-culture text, so
 * the strings read the same whatever the device locale.
 */
using System.Globalization;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Estimates
{
    /// <summary>
    /// Fills the same Estimate view model as the summary mapper, but from EstimateModel. It writes
    /// the raw PaintLaborRate, TaxRate and TaxRateLabor as well as their text, and writes the rate
    /// matrix only as text.
    /// </summary>
    public class EstimateModelToEstimate : IMapToNew<EstimateModel, Estimate>,
        IMapToExisting<EstimateModel, Estimate>
    {
        public Estimate Map(EstimateModel source)
        {
            var entity = new Estimate();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(EstimateModel source, Estimate target)
        {
            if (source == null)
                return;

            // The model's Id feeds EstimateId, while AccountId, IsLocked, ProjectId and
            // PrimaryContactId keep their names.
            target.AccountId = source.AccountId;
            target.EstimateId = source.Id;
            target.IsLocked = source.IsLocked;
            target.ProjectId = source.ProjectId;
            target.PrimaryContactId = source.PrimaryContactId;

            // Each call builds a new Contact rather than updating an existing one. With no
            // contact, the flat name fields become empty strings and PrimaryContact keeps its
            // earlier value.
            if (source.PrimaryContact != null)
            {
                var modelToViewModel = new Contacts.ContactModelToContact();
                target.PrimaryContact = modelToViewModel.Map(source.PrimaryContact);
                target.PrimaryContactFirstName = source.PrimaryContact.FirstName;
                target.PrimaryContactLastName = source.PrimaryContact.LastName;
            }
            else
            {
                target.PrimaryContactFirstName = string.Empty;
                target.PrimaryContactLastName = string.Empty;
            }

            // A rate matrix id of 12 becomes "12"; a missing id gives an empty string.
            target.RateMatrixField = source.RateMatrixId.HasValue ? source.RateMatrixId.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.ROStatus = source.ROStatus;
            target.SiteId = source.SiteId;
            target.Status = source.Status;
            // The model's Supplement property feeds SupplementDisplay, as the names differ between
            // the two types.
            target.SupplementDisplay = source.Supplement;
            target.TotalPrice = source.TotalPrice;
            target.TotalPriceWithTax = source.TotalPriceWithTax;
            target.TotalPriceParts = source.TotalPriceParts;
            target.TotalPriceLabor = source.TotalPriceLabor;
            target.TotalPriceRentarel = source.TotalPriceRentarel;
            target.FullVehiclePrice = source.FullVehiclePrice;
            target.LaborRate = source.LaborRate;
            target.PaintLaborRate = source.PaintLaborRate;
            target.PMRate = source.PMRate;
            target.TaxRate = source.TaxRate;
            target.TaxRateLabor = source.TaxRateLabor;
            // A null TaxLabor is shown as false.
            target.TaxLabor = source.TaxLabor ?? false;
            // Labor and P&M rates are amounts; tax fractions become percent text in invariant
            // culture, so 0.2 gives "20" on every device. Missing rates give empty fields.
            target.LaborRateField = source.LaborRate.HasValue ? source.LaborRate.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.PaintLaborRateField = source.PaintLaborRate.HasValue ? source.PaintLaborRate.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.PMRateField = source.PMRate.HasValue ? source.PMRate.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.TaxRateField = source.TaxRate.HasValue ? (source.TaxRate.Value * 100).ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.TaxRateLaborField = source.TaxRateLabor.HasValue ? (source.TaxRateLabor.Value * 100).ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.CreatedDate = source.CreatedDate;
            // A missing vehicle id becomes 0, so the view model always holds a number here.
            target.VehicleId = source.VehicleId ?? 0;

            // Vehicle details are written only when the model carries a vehicle; otherwise an
            // existing target keeps its previous Make, Model, Vin and Year.
            if (source.Vehicle != null)
            {
                target.Make = source.Vehicle.Make;
                target.Model = source.Vehicle.Model;
                target.Vin = source.Vehicle.VIN;
                target.Year = source.Vehicle.Year;
            }

            target.CommissionType = source.CommissionType;
            target.PaymentType = source.PaymentType;
            target.HasInvoice = source.HasInvoice;
        }
    }

    /// <summary>
    /// Maps one estimate row for lists, copying flat vehicle, contact, project, site, invoice and
    /// writer fields without any nested mapper.
    /// </summary>
    public class EstimateListSummaryModelToEstimateListSummary : IMapToNew<EstimateListSummaryModel, EstimateListSummary>,
        IMapToExisting<EstimateListSummaryModel, EstimateListSummary>
    {
        public EstimateListSummary Map(EstimateListSummaryModel source)
        {
            var entity = new EstimateListSummary();
            // There is no null check here: a null source reaches the two-argument Map, which
            // returns at once, so a blank EstimateListSummary comes back.
            Map(source, entity);

            return entity;
        }

        public void Map(EstimateListSummaryModel source, EstimateListSummary target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.AccountId = source.AccountId;
            target.VehicleId = source.VehicleId;
            target.PrimaryContactId = source.PrimaryContactId;
            target.ProjectId = source.ProjectId;
            target.SiteId = source.SiteId;
            target.VehicleVin = source.VehicleVin;
            target.VehicleMake = source.VehicleMake;
            target.VehicleModel = source.VehicleModel;
            target.VehicleYear = source.VehicleYear;
            target.VehicleJobNumber = source.VehicleJobNumber;
            target.VehicleStock = source.VehicleStock;
            target.PrimaryContactFirstName = source.PrimaryContactFirstName;
            target.PrimaryContactLastName = source.PrimaryContactLastName;
            target.PrimaryContactCompanyName = source.PrimaryContactCompanyName;
            target.ProjectName = source.ProjectName;
            target.SiteName = source.SiteName;
            target.TotalPrice = source.TotalPrice;
            target.TotalPriceWithTax = source.TotalPriceWithTax;
            target.IsLocked = source.IsLocked;
            target.Supplement = source.Supplement;
            target.SupplementDisplay = source.SupplementDisplay;
            target.ROStatus = source.ROStatus;
            target.Status = source.Status;
            target.CreatedDate = source.CreatedDate;
            target.HasInvoice = source.HasInvoice;
            target.IsInvoicePaid = source.IsInvoicePaid;
            target.InvoiceNumber = source.InvoiceNumber;
            // A null list of assigned techs becomes an empty string, so display code gets text
            // rather than null.
            target.AssignedTechs = source.AssignedTechs ?? string.Empty;
            target.HasPayableInvoices = source.HasPayableInvoices;
            target.WrittenByAccountId = source.WrittenByAccountId;
            target.WrittenByAccountFirstName = source.WrittenByAccountFirstName;
            target.WrittenByAccountLastName = source.WrittenByAccountLastName;
        }
    }
}
