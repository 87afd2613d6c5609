using System.Linq;
using ValroNix.MobileCore.ViewModels.Quotes;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Accounting
{
    /// <summary>
    /// Maps a quote with its contact and estimates, the reverse of QuoteToQuoteModel.
    /// </summary>
    public class
        QuoteModelToQuote :
            IMapToNew<QuoteModel, Quote>,
            IMapToExisting<QuoteModel, Quote>
    {

        public Quote Map(QuoteModel source)
        {
            var entity = new Quote();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(QuoteModel source, Quote target)
        {
            if (source == null)
                return;

            target.QuoteId = source.Id;
            target.Number = source.Number;
            target.CreatedDate = source.CreatedDate;
            target.SentDate = source.SentDate;
            target.IsInvoiced = source.IsInvoiced;
            target.IsVoided = source.IsVoided;
            target.VehicleCount = source.VehicleCount;
            target.PerVehiclePrice = source.PerVehiclePrice;
            target.SignatureUrl = source.SignatureUrl;
            target.Contact = new Contacts.ContactModelToContact().Map(source.Contact);
            // Setting the contact renames the quote after it, so the stored name and id are set
            // after it.
            target.Name = source.Name;
            target.ContactId = source.ContactId;

            var estimateMapper = new Estimates.EstimateModelToEstimate();
            target.Estimates.Clear();

            if (source.Estimates != null && source.Estimates.Any())
                target.Estimates.AddRange(source.Estimates.Select(estimateMapper.Map));

            // The estimate list recomputes the total when it changes, so the stored total is set
            // last.
            target.TotalPrice = source.TotalPrice;
        }
    }
}
