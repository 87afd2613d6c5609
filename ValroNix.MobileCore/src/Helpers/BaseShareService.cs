/*
 * Base for sharing and emailing estimate reports. Share and Email are left to subclasses, which
 * get one helper that builds an email subject and a PDF file name. The helper picks a document
 * label from the shared file type. It then joins the contact name, vehicle year, make and model
 * with that label, in readable form for the subject and lowercased with no spaces for the file
 * name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Interfaces;
using ValroNix.Models;

namespace ValroNix.MobileCore.Helpers
{
    public abstract class BaseShareService : IShareService
    {
        public abstract Task Share(byte[] report, EstimateSummaryModel estimate, SharedFileType sharedFileType, int? documentNumber = null);
        public abstract Task<bool> Email(byte[] report, System.Collections.Generic.List<string> emails, EstimateSummaryModel estimate, SharedFileType sharedFileType, int? documentNumber = null);

        #region Private Functions

        protected Tuple<string, string> GetEmailSubjectAndFilename(EstimateSummaryModel estimate, SharedFileType sharedFileType,
            int? documentNumber = null)
        {
            var filePrefix = "";
            var titlePrefix = "";

            // Types other than Estimate, Invoice and Quote leave both prefixes empty. For Invoice,
            // a null documentNumber gives "invoice" and "Invoice #", and 7 gives "invoice7" and
            // "Invoice #7"; Quote works the same way.
            switch (sharedFileType)
            {
                case SharedFileType.Estimate:
                    filePrefix = "estimate";
                    titlePrefix = "Estimate";
                    break;
                case SharedFileType.Invoice:
                    filePrefix = $"invoice{documentNumber}" ?? "";
                    titlePrefix = $"Invoice #{documentNumber}" ?? "";
                    break;
                case SharedFileType.Quote:
                    filePrefix = $"quote{documentNumber}" ?? "";
                    titlePrefix = $"Quote #{documentNumber}" ?? "";
                    break;
            }

            string subject;
            string filename;
            // Vehicle must be non-null in both branches, and when there is a contact, both of its
            // names must be non-null because they are lowercased.
            if (estimate.PrimaryContact != null)
            {
                subject = $"{estimate.PrimaryContact.FirstName} {estimate.PrimaryContact.LastName}, {estimate.Vehicle.Year ?? string.Empty} {estimate.Vehicle.Make ?? string.Empty} {estimate.Vehicle.Model ?? string.Empty}, {titlePrefix}";
                filename = $"{estimate.PrimaryContact.FirstName.ToLowerInvariant()}{estimate.PrimaryContact.LastName.ToLowerInvariant()}{(!string.IsNullOrEmpty(estimate.Vehicle.Year) ? estimate.Vehicle.Year.ToLowerInvariant() : string.Empty)}{(!string.IsNullOrEmpty(estimate.Vehicle.Make) ? estimate.Vehicle.Make.ToLowerInvariant() : string.Empty)}{(!string.IsNullOrEmpty(estimate.Vehicle.Model) ? estimate.Vehicle.Model.ToLowerInvariant() : string.Empty)}{filePrefix}.pdf";
            }
            else
            {
                // Null vehicle fields become empty text, so with no contact, Year "2010", Make
                // null, Model "Van" and Quote 7, the subject is "2010  Van, Quote #7" and the file
                // name is "2010vanquote7.pdf".
                subject = $"{estimate.Vehicle.Year ?? string.Empty} {estimate.Vehicle.Make ?? string.Empty} {estimate.Vehicle.Model ?? string.Empty}, {titlePrefix}";
                filename = $"{(!string.IsNullOrEmpty(estimate.Vehicle.Year) ? estimate.Vehicle.Year.ToLowerInvariant() : string.Empty)}{(!string.IsNullOrEmpty(estimate.Vehicle.Make) ? estimate.Vehicle.Make.ToLowerInvariant() : string.Empty)}{(!string.IsNullOrEmpty(estimate.Vehicle.Model) ? estimate.Vehicle.Model.ToLowerInvariant() : string.Empty)}{filePrefix}.pdf";
            }

            return new Tuple<string, string>(subject, filename);
        }

        #endregion
    }
}
