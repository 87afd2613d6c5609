/*
 * Builds a QuoteModel from a Quote view model, new or existing. The contact is handed to
 * ContactToContactModel and each estimate to EstimateToEstimateModel. The one-argument Map calls
 * the two-argument one only for a non-null source.
 */
using System.Collections.Generic;
using System.Linq;
using ValroNix.MobileCore.ViewModels.Accounting;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.Maps.ViewModelToModel.Contacts;
using ValroNix.MobileCore.Maps.ViewModelToModel.Estimates;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Quotes;

namespace ValroNix.MobileCore.Maps.ViewModelToModel.Accounting {
    public class QuoteToQuoteModel : IMapToNew<Quote, QuoteModel>, IMapToExisting<Quote, QuoteModel> {
        #region IMapToNew implementation

        public QuoteModel Map(Quote source) {
            var target = new QuoteModel();
            if(source != null) {
                Map(source, target);
            }
            return target;
        }

        #endregion

        #region IMapToExisting implementation

        public void Map(Quote source, QuoteModel target) {
            if(source == null) {
                return;
            }
            // An existing target contact is updated in place so the same object stays attached.
            // Otherwise a new contact is created from the source.
            var mapper = new ContactToContactModel();
            if (target.Contact != null)
                mapper.Map(source.Contact, target.Contact);
            else
                target.Contact = mapper.Map(source.Contact);
            
            target.ContactId = source.ContactId;
            target.CreatedDate = source.CreatedDate;
            // Estimates are rebuilt on each call: a null or empty source list gives an empty list,
            // and estimates already on the target are discarded.
            target.Estimates = new List<EstimateModel>();
            if(source.Estimates != null && source.Estimates.Any()) {
                var estimateMapper = new EstimateToEstimateModel();
                foreach(Estimate estimate in source.Estimates) {
                    target.Estimates.Add(estimateMapper.Map(estimate));
                }
            }
            target.IsInvoiced = source.IsInvoiced;
            target.Name = source.Name;
            target.Number = source.Number;
            target.PerVehiclePrice = source.PerVehiclePrice;
            // The view model's QuoteId is copied into Id.
            target.Id = source.QuoteId;
            target.TotalPrice = source.TotalPrice;
            target.VehicleCount = source.VehicleCount;
            target.SignatureUrl = source.SignatureUrl;
        }

        #endregion
    }
}
