using Android.Content;
using ValroNix.Core.Controls;
using ValroNix.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ValroNix.Core.Controls.DrugSummaryListView), typeof(ValroNix.Droid.CustomRenderers.DrugSummaryListViewRenderer))]

namespace ValroNix.Droid.CustomRenderers
{
    /// <summary>
    /// The drug summary's section list. A tapped row becomes the current section (the "SectionChanged"
    /// message the summary page tags copied text with); a row that has a page of its own (HasDetail)
    /// opens it: the full label, or the interaction checker.
    /// </summary>
    public class DrugSummaryListViewRenderer : ListViewRenderer
    {
        public DrugSummaryListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null) e.OldElement.ItemTapped -= OnItemTapped;
            if (e.NewElement != null) e.NewElement.ItemTapped += OnItemTapped;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is DrugSummarySectionModel section)) return;

            var list = (DrugSummaryListView)Element;
            MessagingCenter.Send(list, "SectionChanged", section.SectionHeader);
            if (!section.HasDetail) return;

            if (section.SectionHeader == "FULL LABEL INFORMATION")
                list.OnFullLabelClicked();
            else
                list.OnDrugInteractionsClicked();
        }
    }
}
