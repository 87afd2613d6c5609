/*
 * Notifies a page when its tab is selected again, given the title.
 */
namespace ValroNix.Core.Controls.Interfaces
{
    public interface IMultiPage
    {
        void PageReselected(string title);
    }
}
