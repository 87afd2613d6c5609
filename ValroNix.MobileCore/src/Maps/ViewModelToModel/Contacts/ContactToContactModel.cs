/*
 * Copies a Contact view model onto a ContactModel, either a new one or one the caller passes in.
 * The one-argument Map creates the target and hands it to the two-argument Map, which does all the
 * copying.
 */
namespace ValroNix.MobileCore.Maps.ViewModelToModel.Contacts
{
    using MobileCore.ViewModels.Contacts;
    using Models;

    public class ContactToContactModel : IMapToNew<Contact, ContactModel>, IMapToExisting<Contact, ContactModel>
    {
        public ContactModel Map(Contact source)
        {
            var target = new ContactModel();
            // With a null source the result is a ContactModel holding only its constructor
            // defaults.
            if(source != null)
                Map(source, target);
            return target;
        }

        public void Map(Contact source, ContactModel target)
        {
            if (source == null)
                return;

            // Several names differ between the two types: ContactId goes to Id, EmailAddress to
            // Email and CellPhone to PrimaryPhone.
            target.Id = source.ContactId;
            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.CompanyName = source.CompanyName;
            target.Email = source.EmailAddress;
            target.UserClassificationId = source.UserClassificationId;
            target.PrimaryPhone = source.CellPhone;
            target.OtherPhone = source.OtherPhone;
            target.BillingAddress1 = source.BillingAddress1;
            target.BillingAddress2 = source.BillingAddress2;
            target.BillingAddressCity = source.BillingAddressCity;
            target.BillingAddressState = source.BillingAddressState;
            target.BillingAddressZip = source.BillingAddressZip;
            target.IsOneTime = source.IsOneTime;
            target.Discount = source.Discount;
            target.ContactTypeId = source.ContactTypeId;
            target.ProjectId = source.ProjectId;
            target.SiteId = source.SiteId;
        }
    }
}
