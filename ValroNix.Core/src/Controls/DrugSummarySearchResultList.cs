namespace ValroNix.Core.Controls
{
    using Xamarin.Forms;

    /// <summary>
    /// Main list container for search drugs summary results.
    /// </summary>
    public class DrugSummarySearchResultList : ListView
    {
    }
}
