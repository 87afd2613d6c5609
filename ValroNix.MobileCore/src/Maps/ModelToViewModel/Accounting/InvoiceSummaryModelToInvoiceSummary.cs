/*
 * Converts an invoice summary model into its view model, either as a new instance or over an
 * existing one. The single-argument Map builds an empty InvoiceSummary and passes it to the
 * two-argument Map, so both paths follow the same copy rules. A null source gives a blank view
 * model, or leaves an existing target untouched. Vehicles are converted one by one through the
 * vehicle mapper.
 */
using System.Linq;
using ValroNix.MobileCore.ViewModels.Invoicing;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Accounting
{
    public class
        InvoiceSummaryModelToInvoiceSummary :
            IMapToNew<InvoiceSummaryModel, InvoiceSummary>,
            IMapToExisting<InvoiceSummaryModel, InvoiceSummary>
    {

        public InvoiceSummary Map(InvoiceSummaryModel source)
        {
            var entity = new InvoiceSummary();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(InvoiceSummaryModel source, InvoiceSummary target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.ParentId = source.ParentId;
            target.AccountId = source.AccountId;
            target.PayingAccountId = source.PayingAccountId;
            target.Number = source.Number;
            target.ParentNumber = source.ParentNumber;
            target.Discount = source.Discount;
            target.TotalPrice = source.TotalPrice;
            target.AmountUnpaid = source.AmountUnpaid;
            target.ContactId = source.ContactId;
            target.QuoteId = source.QuoteId;
            target.EstimateId = source.EstimateId;
            target.IsPaid = source.IsPaid;
            target.DueDate = source.DueDate;
            target.ContactCompanyName = source.ContactCompanyName;
            target.SentDate = source.SentDate;
            // Clearing first makes a re-map replace the vehicle list instead of appending to it.
            // With a null or empty source list, the target ends with no vehicles.
            target.Vehicles.Clear();

            if (source.Vehicles != null && source.Vehicles.Any())
            {
                var modelToViewModel = new Vehicles.VehicleModelToVehicle();

                foreach (var vehicleModel in source.Vehicles)
                {
                    target.Vehicles.Add(modelToViewModel.Map(vehicleModel));
                }
            }

            target.NetTotalPrice = source.NetTotalPrice;
        }
    }
}
