/*
 * Copies a quote summary model into a QuoteSummary view model and hands the nested contact to the
 * contact mapper. The single-argument Map starts from a new QuoteSummary and reuses the
 * two-argument Map. A null source changes nothing.
 */
using ValroNix.MobileCore.ViewModels.Quotes;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Accounting
{
    public class
        QuoteSummaryModelToQuoteSummary :
            IMapToNew<QuoteSummaryModel, QuoteSummary>,
            IMapToExisting<QuoteSummaryModel, QuoteSummary>
    {

        public QuoteSummary Map(QuoteSummaryModel source)
        {
            var entity = new QuoteSummary();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(QuoteSummaryModel source, QuoteSummary target)
        {
            if (source == null)
                return;

            target.CreatedDate = source.CreatedDate;
            target.IsInvoiced = source.IsInvoiced;
            target.Name = source.Name;
            target.Number = source.Number;
            target.PerVehiclePrice = source.PerVehiclePrice;

            var contactMapper = new Contacts.ContactModelToContact();

            // An existing PrimaryContact object is updated in place, so anything holding it sees
            // the new values. If source.Contact is null, that object keeps its old values, and a
            // missing one is replaced by a blank Contact.
            if (target.PrimaryContact != null)
                contactMapper.Map(source.Contact, target.PrimaryContact);
            else
                target.PrimaryContact = contactMapper.Map(source.Contact);

            target.PrimaryContactId = source.ContactId;
            target.QuoteId = source.Id;
            target.TotalPrice = source.TotalPrice;
            target.VehicleDisplay = source.VehicleDisplay;
            target.VehicleCount = source.VehicleCount;
            target.VehicleDisplays = source.VehicleDisplays;
        }
    }
}
