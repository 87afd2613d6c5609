/*
 * Pairs a profession identifier with its name as change-notifying properties.
 */
using ValroNix.Core.Areas.Common.ViewModels;
namespace ValroNix.Core.Areas.Account.ViewModels
{
    public class ProfessionViewModel : BaseViewModel
    {
        
        private string _pid;
        public string PId
        {
            get { return _pid; }
            // Passes "ProfessionId" as the extra SetProperty argument, a name that differs from
            // this property's own name, PId.
            set { SetProperty(ref _pid, value, "ProfessionId"); }
        }

        private string _profession;
        public string Profession
        {
            get { return _profession; }
            set { SetProperty(ref _profession, value); }
        }

        public ProfessionViewModel()
        {
        }
    }
}
