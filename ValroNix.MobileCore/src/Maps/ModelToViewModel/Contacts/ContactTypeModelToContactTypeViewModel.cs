/*
 * Copies a contact type's Id and Name onto a ContactTypeViewModel, either into a new instance or
 * an existing one. A null source yields a blank view model from the single-argument Map and no
 * change from the two-argument one.
 */
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.Models;

namespace ValroNix.MobileCore.Maps.ModelToViewModel.Contacts
{
    public class
        ContactTypeModelToContactTypeViewModel :
            IMapToNew<ContactTypeModel, ContactTypeViewModel>,
            IMapToExisting<ContactTypeModel, ContactTypeViewModel>
    {
        public ContactTypeViewModel Map(ContactTypeModel source)
        {
            var entity = new ContactTypeViewModel();

            if (source != null)
                Map(source, entity);

            return entity;
        }

        public void Map(ContactTypeModel source, ContactTypeViewModel target)
        {
            if (source == null)
                return;

            target.Id = source.Id;
            target.Name = source.Name;
        }
    }
}
