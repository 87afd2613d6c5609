using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ValroNix.MobileCore.ViewModels.Contacts
{
    /// <summary>
    /// Reads the contacts of the device's address book.
    /// </summary>
    public interface IDeviceContactLoader
    {
        Task<IEnumerable<SelectableContact>> GetDeviceContacts(CancellationToken cancellationToken);
    }
}
