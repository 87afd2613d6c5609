/*
 * Copies a settings Profile onto an AccountModel, new or supplied, including identity, trial,
 * ownership and BrainTree billing fields. Null FedId and address strings are replaced with empty
 * strings, while names, company name, phones and BrainTree values are copied as they are, null
 * included. A null source makes the one-argument Map return a default AccountModel.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Settings
{
    using MobileCore.ViewModels.Settings;
    using Models;
    public class ProfileToAccountModel : IMapToNew<Profile, AccountModel>, IMapToExisting<Profile, AccountModel>
    {
        public ProfileToAccountModel()
        {}

        public AccountModel Map(Profile source)
        {
            var target = new AccountModel();
            if (source != null)
            {
                Map(source, target);
            }
            return target;
        }

        public void Map(Profile source, AccountModel target)
        {
            if (source == null)
                return;

            // Id is taken from the profile's AccountId, and UserId is carried separately.
            target.Id = source.AccountId; ;
            target.UserId = source.UserId;
            target.IsTrial = source.IsTrial;
            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.FedId = source.FedId ?? string.Empty;
            target.IsOwner = source.IsOwner;
            target.BrainTreeCustomerId = source.BrainTreeCustomerId;
            target.BrainTreeCreditCardToken = source.BrainTreeCreditCardToken;
            target.CompanyName = source.CompanyName;
            // Each postal address field turns null into an empty string; for example a null Zip
            // becomes an empty string, while a set one is copied as is.
            target.Address1 = source.StreetAddress1 ?? string.Empty;
            target.Address2 = source.StreetAddress2 ?? string.Empty;
            target.City = source.City ?? string.Empty;
            target.State = source.State ?? string.Empty;
            target.Zip = source.Zip ?? string.Empty;
            target.CountryCode = source.CountryCode ?? string.Empty;
            target.CellPhone = source.CellPhone;
            target.OtherPhone = source.OtherPhone;
            target.Available = source.Available;
            // The Current-prefixed profile properties fill a second address block with the same
            // null-to-empty rule.
            target.CurrentAddress1 = source.CurrentStreetAddress1 ?? string.Empty;
            target.CurrentAddress2 = source.CurrentStreetAddress2 ?? string.Empty;
            target.CurrentCity = source.CurrentCity ?? string.Empty;
            target.CurrentState = source.CurrentState ?? string.Empty;
            target.CurrentZip = source.CurrentZip ?? string.Empty;
            target.CurrentCountryCode = source.CurrentCountryCode ?? string.Empty;
            target.IsOwner = source.IsOwner;
        }
    }
}
