/*
 * Keeps one shared pair of contact lists, created on the first read of Instance, that collect
 * contacts waiting to be added: ones that already exist and ones newly made. Callers fill the
 * lists, check HasContacts, and call Reset to empty both.
 */
using System.Collections.Generic;
using System.Linq;
using ValroNix.MobileCore.ViewModels.Contacts;

namespace ValroNix.MobileCore.ViewModels.Sites
{
    public sealed class ContactsHelper
    {
        // Holds the Lazy<T> instance.
        private static readonly System.Lazy<ContactsHelper> _lazyInstance = new System.Lazy<ContactsHelper>(() =>
        {
            return new ContactsHelper();
        });

        // accessor to expose single instance
        public static ContactsHelper Instance
        {
            get
            {
                return _lazyInstance.Value;
            }
        }

        private ContactsHelper()
        {
            ExistingContactsToAdd = new List<Contact>();
            NewContactsToAdd = new List<Contact>();
        }

        /// <summary>
        /// Clears the current lists rather than replacing them, so list references already taken
        /// from the properties stay in use and become empty.
        /// </summary>
        public void Reset()
        {
            ExistingContactsToAdd.Clear();
            NewContactsToAdd.Clear();
        }

        public IList<Contact> ExistingContactsToAdd { get; private set; }
        
        public IList<Contact> NewContactsToAdd { get; private set; }

        public bool HasContacts => ExistingContactsToAdd.Any() || NewContactsToAdd.Any();
    }
}
