/*
 * Builds an InvoiceModel from an Invoice view model, new or existing. It copies the totals, dates
 * and links, and converts each estimate item to its model form.
 */
using System.Collections.Generic;
using System.Linq;
using ValroNix.MobileCore.ViewModels.Accounting;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels.Invoicing;

namespace ValroNix.MobileCore.Maps.ViewModelToModel.Accounting {
    public class InvoiceToInvoiceModel : IMapToNew<Invoice, InvoiceModel>, IMapToExisting<Invoice, InvoiceModel> {
        #region IMapToNew implementation
        public InvoiceModel Map(Invoice source) {
            var target = new InvoiceModel();
            if(source != null) {
                Map(source, target);
            }
            return target;
        }

        #endregion

        #region IMapToExisting implementation
        public void Map(Invoice source, InvoiceModel target) {
            if(source == null) {
                return;
            }
            // The view model's InvoiceId becomes the model's Id.
            target.Id = source.InvoiceId;
            target.AccountId = source.AccountId;
            target.Number = source.Number;
            target.Discount = source.Discount;
            target.TotalTaxesPrice = source.TotalTaxesPrice;
            target.TotalDiscountPrice = source.TotalDiscountPrice;
            target.SubtotalPrice = source.SubtotalPrice;
            target.TotalPrice = source.TotalPrice;
            target.AmountPaid = source.AmountPaid;
            target.SentDate = source.SentDate;
            target.QuoteId = source.QuoteId;
            target.PdfUrl = source.PdfUrl;
            target.EstimateId = source.EstimateId;
            // The item list is replaced on every call, so a null or empty EstimateItems leaves an
            // empty list, and any items already on the target are dropped.
            target.SelectedEstimateItems = new List<EstimateItemModel>();
            if(source.EstimateItems != null && source.EstimateItems.Any()) {
                foreach(EstimateItem estimateItem in source.EstimateItems) {
                    // Items go through AutoMapper's static Mapper, so a map from EstimateItem to
                    // EstimateItemModel must be configured before this runs.
                    target.SelectedEstimateItems.Add(AutoMapper.Mapper.Map<EstimateItemModel>(estimateItem));
                }
            }
        }
        #endregion
    }
}
