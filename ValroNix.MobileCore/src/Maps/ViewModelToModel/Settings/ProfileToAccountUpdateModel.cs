/*
 * Copies the editable part of a settings Profile onto an AccountUpdateModel: names, company,
 * FedId, both addresses, availability and phones. Unlike ProfileToAccountModel it carries no ids,
 * trial, ownership or BrainTree fields. A null source leaves the target untouched, so the
 * one-argument Map then returns a default model.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Settings
{
    using MobileCore.ViewModels.Settings;
    using Models;

    public class ProfileToAccountUpdateModel : IMapToNew<Profile, AccountUpdateModel>, IMapToExisting<Profile, AccountUpdateModel>
    {
        public ProfileToAccountUpdateModel()
        { }

        public AccountUpdateModel Map(Profile source)
        {
            var target = new AccountUpdateModel();
            if (source != null)
            {
                Map(source, target);
            }
            return target;
        }

        public void Map(Profile source, AccountUpdateModel target)
        {
            if (source == null)
                return;

            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.CompanyName = source.CompanyName;
            // FedId and each address field below are turned from null into an empty string,
            // whereas names, company name and phones keep null.
            target.FedId = source.FedId ?? string.Empty;
            target.Address1 = source.StreetAddress1 ?? string.Empty;
            target.Address2 = source.StreetAddress2 ?? string.Empty;
            target.City = source.City ?? string.Empty;
            target.State = source.State ?? string.Empty;
            target.Zip = source.Zip ?? string.Empty;
            target.CountryCode = source.CountryCode ?? string.Empty;
            target.Available = source.Available;
            // The Current-prefixed profile properties fill the second, current address.
            target.CurrentAddress1 = source.CurrentStreetAddress1 ?? string.Empty;
            target.CurrentAddress2 = source.CurrentStreetAddress2 ?? string.Empty;
            target.CurrentCity = source.CurrentCity ?? string.Empty;
            target.CurrentState = source.CurrentState ?? string.Empty;
            target.CurrentZip = source.CurrentZip ?? string.Empty;
            target.CurrentCountryCode = source.CurrentCountryCode ?? string.Empty;
            target.CellPhone = source.CellPhone;
            target.OtherPhone = source.OtherPhone;
        }
    }
}
