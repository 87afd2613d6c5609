/*
 * Copies a contact model onto a Contact view model; the quote, estimate and estimates-menu mappers
 * use it for their primary contacts. For a null source, the single-argument Map returns a blank
 * Contact and the two-argument Map leaves the target unchanged.
 */
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Contacts
{
    public class ContactModelToContact : IMapToNew<ContactModel, Contact>, IMapToExisting<ContactModel, Contact>
    {
        public Contact Map(ContactModel source)
        {
            var entity = new Contact();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(ContactModel source, Contact target)
        {
            if (source == null)
                return;

            // Several names differ between the two types: Id feeds ContactId, Email feeds
            // EmailAddress and PrimaryPhone feeds CellPhone, so a search by matching names misses
            // them.
            target.ContactId = source.Id;
            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.CompanyName = source.CompanyName;
            target.EmailAddress = source.Email;
            target.UserClassificationId = source.UserClassificationId;
            target.CellPhone = source.PrimaryPhone;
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
