/*
 * Gives a comparison screen one section state that starts collapsed with an empty name and can be
 * replaced through CurrentSection.
 */
using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Models;
using ValroNix.Core.Utilities;

namespace ValroNix.Core.Areas.Compare.ViewModels
{
    public class ComparisonViewModel : BaseViewModel
    {
        public CompareSectionModel CurrentSection { get; set; }

        public ComparisonViewModel() : base()
        {
            CurrentSection = new CompareSectionModel
            {
                IsExpanded = false,
                SectionName = ""
            };
        }
    }
}
