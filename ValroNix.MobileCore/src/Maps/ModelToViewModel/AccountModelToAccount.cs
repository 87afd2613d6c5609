/*
 * Copies an AccountModel onto an Account view model, either into a new Account or onto one the
 * caller already holds. The one-argument Map creates the target and hands it to the two-argument
 * Map, which does all the copying. Each nullable rate is copied twice: once as its number and once
 * as a text field for editing, where a null rate gives an empty string.
 */
using System.Globalization;
using ValroNix.MobileCore.ViewModels;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel {
    public class AccountModelToAccount : IMapToNew<AccountModel, Account>, IMapToExisting<AccountModel, Account> {

        #region IMapToNew implementation
        /// <summary>
        /// A null source still yields a new, unfilled Account rather than null.
        /// </summary>
        public Account Map(AccountModel source) {
            var target = new Account();
            if(source != null) {
                Map(source, target);
            }
            return target;
        }

        #endregion

        #region IMapToExisting implementation
        public void Map(AccountModel source, Account target) {
            if(source == null) {
                return;
            }
            target.AccountId = source.Id;
            target.CellPhone = source.CellPhone;
            target.City = source.City;
            target.CompanyName = source.CompanyName;
            target.CountryCode = source.CountryCode;
            target.FirstName = source.FirstName;
            target.IsTrial = source.IsTrial;
            target.LaborRate = source.LaborRate;
            // The text fields use the invariant culture so the decimal point stays a dot whatever
            // the device locale: a rate of 45.5 becomes "45.5".
            target.LaborRateField = source.LaborRate.HasValue ? source.LaborRate.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.PaintLaborRate = source.PaintLaborRate;
            target.PaintLaborRateField = source.PaintLaborRate.HasValue ? source.PaintLaborRate.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.PMRate = source.PMRate;
            target.PMRateField = source.PMRate.HasValue ? source.PMRate.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.LastName = source.LastName;
            target.Latitude = source.Latitude;
            target.Longitude = source.Longitude;
            target.EmailAddress = source.UserEmail;
            target.OtherPhone = source.OtherPhone;
            target.RateMatrixId = source.RateMatrixId;
            target.RateMatrixField = source.RateMatrixId.HasValue ? source.RateMatrixId.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.State = source.State;
            target.TaxLabor = source.TaxLabor;
            target.TaxRate = source.TaxRate;
            // The tax rate is held as a fraction but shown as a percentage: 0.25 is stored in
            // TaxRate as it is, and TaxRateField reads "25". TaxRateLaborField below works the
            // same way.
            target.TaxRateField = source.TaxRate.HasValue ? (source.TaxRate.Value * 100).ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.TaxRateLabor = source.TaxRateLabor;
            target.TaxRateLaborField = source.TaxRateLabor.HasValue ? (source.TaxRateLabor.Value * 100).ToString(CultureInfo.InvariantCulture) : string.Empty;
            target.UserClassificationId = source.UserClassificationId;
            target.UserClassificationName = source.UserClassificationName;
            // UserId arrives as text. If it is null or not a whole number, TryParse fails and
            // UserId is set to 0.
            int userId = 0;
            int.TryParse(source.UserId, out userId);
            target.UserId = userId;
            target.Zip = source.Zip;
            target.CommissionPercent = source.CommissionPercent;
            target.DaysUntilLateInvoice = source.DaysUntilLateInvoice;
            target.InvoiceNumberSeed = source.InvoiceNumberSeed;
            target.QuoteNumberSeed = source.QuoteNumberSeed;
            target.OwnerAccountId = source.OwnerAccountId; 
        }

        #endregion
    }
}
