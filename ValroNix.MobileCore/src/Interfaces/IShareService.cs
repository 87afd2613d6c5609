using System.Collections.Generic;
using System.Threading.Tasks;
using ValroNix.MobileCore.Enums;
using ValroNix.Models;

namespace ValroNix.MobileCore.Interfaces
{
    /// <summary>
    /// Shares a document of an estimate as a PDF file, or e-mails it to the given addresses.
    /// </summary>
    public interface IShareService
    {
        Task Share(byte[] report, EstimateSummaryModel estimate, SharedFileType sharedFileType, int? documentNumber = null);

        Task<bool> Email(byte[] report, List<string> emails, EstimateSummaryModel estimate, SharedFileType sharedFileType, int? documentNumber = null);
    }
}
