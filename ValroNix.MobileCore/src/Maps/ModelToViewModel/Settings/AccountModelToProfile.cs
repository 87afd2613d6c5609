/*
 * Copies an AccountModel onto a Profile view model for the settings screens, into a new Profile or
 * an existing one. The one-argument Map creates the target and calls the two-argument Map only
 * when the source is present, so a null source gives an empty Profile.
 */
using ValroNix.MobileCore.ViewModels.Settings;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Settings {
    public class AccountModelToProfile : IMapToNew<AccountModel, Profile>, IMapToExisting<AccountModel, Profile> {

        #region IMapToNew implementation
        public Profile Map(AccountModel source) {
            var target = new Profile();
            if(source != null) {
                Map(source, target);
            }
            return target;
        }
        #endregion

        #region IMapToExisting implementation
        public void Map(AccountModel source, Profile target) {
            if(source == null) {
                return;
            }
            target.AccountId = source.Id;
            target.IsTrial = source.IsTrial;
            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.FedId = source.FedId;
            target.IsOwner = source.IsOwner;
            // The payment customer id and card token are copied unchanged from the account.
            target.BrainTreeCustomerId = source.BrainTreeCustomerId;
            target.BrainTreeCreditCardToken = source.BrainTreeCreditCardToken;
            target.CompanyName = source.CompanyName;
            // Address1 and Address2 feed the StreetAddress fields. The Current fields below take
            // the separate current-address values, so the two addresses are kept apart.
            target.StreetAddress1 = source.Address1;
            target.StreetAddress2 = source.Address2;
            target.City = source.City;
            target.State = source.State;
            target.Zip = source.Zip;
            target.CountryCode = source.CountryCode;
            target.CellPhone = source.CellPhone;
            target.OtherPhone = source.OtherPhone;
            target.Available = source.Available;
            target.CurrentStreetAddress1 = source.CurrentAddress1;
            target.CurrentStreetAddress2 = source.CurrentAddress2;
            target.CurrentCity = source.CurrentCity;
            target.CurrentState = source.CurrentState;
            target.CurrentZip = source.CurrentZip;
            target.CurrentCountryCode = source.CurrentCountryCode;
            target.IsOwner = source.IsOwner;
            // UserId is copied straight across, without the int parse done in
            // AccountModelToAccount.
            target.UserId = source.UserId;
        }
        #endregion
    }
}
