/*
 * Holds the terms-of-use and privacy-policy texts for the legal pages. A single call to
 * GetLegalText fills both by reading the legal text records and picking them out by code.
 */
using System.Threading.Tasks;
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.RentarelNet.Db;

namespace ValroNix.Core.Areas.Settings.ViewModels
{
    public class LegalTextViewModel : BaseViewModel
    {
        private string _termsofuse;
        private string _privacypolicy;

        public string TermsOfUse
        {
            get => _termsofuse;
            set => SetProperty(ref _termsofuse, value);
        }

        public string PrivacyPolicy
        {
            get => _privacypolicy;
            set => SetProperty(ref _privacypolicy, value);
        }

        /// <summary>
        /// Only the exact, case-sensitive codes "TermsOfUse" and "PrivacyPolicy" are used, and
        /// other codes are skipped. A duplicate code lets the later record win, and an absent code
        /// leaves its property unchanged. The method always returns true once the loop ends.
        /// </summary>
        public async Task<bool> GetLegalText()
        {
            foreach (var item in await App.RentarelNetDataAccess.GetLegalTextAsync())
            {
                if (item.Code.Equals("TermsOfUse"))
                {
                    TermsOfUse = item.Text;
                }
                else if (item.Code.Equals("PrivacyPolicy"))
                {
                    PrivacyPolicy = item.Text;
                }
            }
            return true;
        }
    }
}
