/*
 * Holds the monograph name, generic name and boxed-warning HTML for display. Each is a bindable
 * property whose setter goes through SetProperty on the base view model, so bound views can be
 * notified of changes.
 */
namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    using Common.ViewModels;
    public class BoxWarningViewModel : BaseViewModel
    {
        private string _monographName = string.Empty;
        private string _genericName = string.Empty;
        private string _boxwarningHtml = string.Empty;

        public string MonographName
        {
            get => _monographName;
            set => SetProperty(ref _monographName, value);
        }

        public string GenericName
        {
            get => _genericName;
            set => SetProperty(ref _genericName, value);
        }

        public string BoxwarningHtml
        {
            get => _boxwarningHtml;
            set => SetProperty(ref _boxwarningHtml, value);
        }
    }
}
