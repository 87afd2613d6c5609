// Stand-in for Xamarin.Mobile's AddressBook: the phone's contacts, read (each time it is enumerated) from
// the contacts provider's data rows: names, phones, e-mails, organisations and postal addresses grouped
// by contact. RequestPermission is true when the provider answers a query.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Provider;
using Kinds = Android.Provider.ContactsContract.CommonDataKinds;

namespace Xamarin.Contacts
{
    /// <summary>
    /// This stub is only enumerable, while Xamarin.Mobile's `AddressBook` is an
    /// `IQueryable&lt;Contact&gt;`. Here, LINQ over it always runs in memory, after every contact
    /// has been read.
    /// </summary>
    public class AddressBook : IEnumerable<Contact>
    {
        readonly Context _context;

        public AddressBook(Context context)
        {
            _context = context;
        }

        public Task<bool> RequestPermission() => Task.Run(() =>
        {
            using (var cursor = Query())
            {
                cursor?.Close();
                return cursor != null;
            }
        });

        public IEnumerator<Contact> GetEnumerator()
        {
            var contacts = new List<Contact>();
            var cursor = Query();
            if (cursor == null)
            {
                return contacts.GetEnumerator();
            }
            string Column(string name) => cursor.GetString(cursor.GetColumnIndex(name));
            Contact contact = null;
            while (cursor.MoveToNext())
            {
                var id = Column(ContactsContract.Data.InterfaceConsts.ContactId);
                if (contact?.Id != id)
                {
                    contact = new Contact(id);
                    contacts.Add(contact);
                }
                switch (Column(ContactsContract.Data.InterfaceConsts.Mimetype))
                {
                    case Kinds.StructuredName.ContentItemType:
                        contact.FirstName = Column(Kinds.StructuredName.GivenName);
                        contact.LastName = Column(Kinds.StructuredName.FamilyName);
                        break;
                    case Kinds.Phone.ContentItemType:
                        contact.PhoneList.Add(new Phone { Number = Column(Kinds.Phone.Number) });
                        break;
                    case Kinds.Email.ContentItemType:
                        contact.EmailList.Add(new Email { Address = Column(Kinds.Email.Address) });
                        break;
                    case Kinds.Organization.ContentItemType:
                        contact.OrganizationList.Add(new Organization { Name = Column(Kinds.Organization.Company) });
                        break;
                    case Kinds.StructuredPostal.ContentItemType:
                        contact.AddressList.Add(new Address
                        {
                            StreetAddress = Column(Kinds.StructuredPostal.Street),
                            City = Column(Kinds.StructuredPostal.City),
                            Region = Column(Kinds.StructuredPostal.Region),
                            PostalCode = Column(Kinds.StructuredPostal.Postcode)
                        });
                        break;
                }
            }
            cursor.Close();
            return contacts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        ICursor Query() => (ICursor)new CursorLoader(_context, ContactsContract.Data.ContentUri, null, null, null,
            ContactsContract.Data.InterfaceConsts.ContactId).LoadInBackground();
    }

    public class Contact
    {
        internal Contact(string id)
        {
            Id = id;
        }

        /// <summary>
        /// `Id` is internal in this stub, while Xamarin.Mobile's `Contact` exposes its `Id`
        /// publicly.
        /// </summary>
        internal string Id { get; }

        public string FirstName { get; internal set; }

        public string LastName { get; internal set; }

        internal List<Phone> PhoneList { get; } = new List<Phone>();

        internal List<Email> EmailList { get; } = new List<Email>();

        internal List<Organization> OrganizationList { get; } = new List<Organization>();

        internal List<Address> AddressList { get; } = new List<Address>();

        public IEnumerable<Phone> Phones => PhoneList;

        public IEnumerable<Email> Emails => EmailList;

        public IEnumerable<Organization> Organizations => OrganizationList;

        public IEnumerable<Address> Addresses => AddressList;
    }

    public class Phone
    {
        public string Number { get; internal set; }
    }

    public class Email
    {
        public string Address { get; internal set; }
    }

    public class Organization
    {
        public string Name { get; internal set; }
    }

    public class Address
    {
        public string StreetAddress { get; internal set; }

        public string City { get; internal set; }

        public string Region { get; internal set; }

        public string PostalCode { get; internal set; }
    }
}
