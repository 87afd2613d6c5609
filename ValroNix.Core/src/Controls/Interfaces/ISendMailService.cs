using System.Collections.Generic;

// Reference on how to create a Shared Service with Dependency Services
// https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/dependency-service/shared-interface-implementation

namespace ValroNix.Core.Controls.Interfaces
{
    public interface ISendMailService
    {
        bool CanSend { get; }
        /// <summary>
        /// Single-recipient overload; attachments defaults to null when omitted.
        /// </summary>
        void ShowDraft(string subject, string body, bool html, string to, IEnumerable<string> attachments = null);
        /// <summary>
        /// Array overload for the to, cc and bcc lists.
        /// </summary>
        void ShowDraft(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null);
    }
}
