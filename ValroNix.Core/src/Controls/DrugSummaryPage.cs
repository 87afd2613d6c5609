namespace ValroNix.Core.Controls
{
    using Xamarin.Forms;

    /// <summary>
    /// Base class for Drug Summary Pages
    /// </summary>
    public class DrugSummaryPage : ContentPage
    {
    }
}
