using ValroNix.Core.Areas.Common.ViewModels;
using ValroNix.Core.Data.Models.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValroNix.Core.Utilities;
using HtmlAgilityPack;

namespace ValroNix.Core.Areas.Drugs.ViewModels
{
    public class FullLabelViewModel : BaseViewModel
    {
        public FullLabelViewModel(IDrugSummaryInfo drugSummary, IDrugLabel drugLabel)
        {
            this.DrugSummary = drugSummary;
            this.DrugLabel = drugLabel;
        }

        public IDrugSummaryInfo DrugSummary { get; private set; }
        public IDrugLabel DrugLabel { get; }
        public IEnumerable<IFullLabelSection> LabelSections { get; set; }

        public string LabelHtml { get; set; }
        public int DrugLabelId { get; set; }

        private string _brandName;
        public string BrandName
        {
            get { return _brandName; }
            set { SetProperty(ref _brandName, value); }
        }

        private string _genericName;
        public string GenericName
        {
            get { return _genericName; }
            set { SetProperty(ref _genericName, value); }
        }

        private bool _isHtmlLoading;
        public bool IsHtmlLoading
        {
            get { return _isHtmlLoading; }
            set { SetProperty(ref _isHtmlLoading, value); }
        }

        public async Task LoadHtml()
        {
            // Guards against overlapping loads, since the flag is cleared only in the finally
            // block.
            if (IsHtmlLoading)
                return;

            try
            {
                IsHtmlLoading = true;
                // Cleared first, so when offline or when the service reports an error, LabelHtml
                // stays empty rather than showing the previous label.
                LabelHtml = "";
                if (NetworkHelper.IsConnected == true)
                {
                    var labelFull = await App.RentarelNetDataAccess.GetFullLabelAsync(DrugLabel.DrugLabelId, contentOnly: true);
                    // Any non-zero error code leaves LabelHtml empty without raising an exception.
                    if (labelFull.Error.Code == 0)
                    {
                        var html = labelFull.LabelInfo.LabelHtml;

                        // Removes the DocumentTitle class from the label, because it broke the
                        // alignment when a colour theme is used.
                        html = html.Replace("class=\"DocumentTitle\"", @"");

                        var doc = new HtmlDocument();
                        doc.LoadHtml(html);

                        var elements = doc.DocumentNode.Descendants();

                        // Iterates over a snapshot, because the wrapping below moves nodes and
                        // would otherwise change the sequence being enumerated.
                        foreach (var element in elements.ToList())
                        {
                            // remove any hard-coded widths (seems to have problems with some of the HTML)
                            element.Attributes.Remove("Width");

                            // Tags the body so the calling code can adjust the font size on Android.
                            if (element.Name.Equals("body"))
                            {
                                // Puts the body inside a section with id fpiSection, which the
                                // displaying code can target to adjust font size.
                                var parent = element.ParentNode;
                                var doc2 = new HtmlDocument();
                                var div = doc2.CreateElement("section");
                                div.SetAttributeValue("id", "fpiSection");
                                div.AppendChild(element);
                                parent.ReplaceChild(div, element);
                            }

                            if (element.Name.Equals("html") || element.Name.Equals("body"))
                            {
                                //apply overrede css

                                element.Attributes.Add("style", @"height:100%; width:100%;padding:0;margin:0;");


                            }

                            // wrap any images and/or tables in a scrolling div so if they are too wide 
                            // the users will be able to scroll to see the rest of the image/table
                            if (element.Name.Equals("img") || element.Name.Equals("table"))
                            {
                                // Each img or table is moved under a new scrollable div that takes
                                // its old position; content inside tables is still visited,
                                // because the snapshot holds every node.
                                var parent = element.ParentNode;
                                var doc2 = new HtmlDocument();
                                var div = doc2.CreateElement("div");
                                div.SetAttributeValue("style", "overflow: auto;");
                                div.AppendChild(element);
                                parent.ReplaceChild(div, element);
                            }
                        }

                        LabelHtml = doc.DocumentNode.OuterHtml;
                    }
                }

            }
            finally
            {
                IsHtmlLoading = false;
            }
        }


        public async Task LoadSections()
        {
            // This is a bit twisted, but we're populating the label sections here to avoid
            // another roundtrip to the (potentially) unavailable service
            BrandName = DrugLabel.BrandName;
            // Wraps the generic name in parentheses for display, e.g. "(X)".
            GenericName = $"({DrugLabel.GenericName})";
            var labelsSections = await App.RentarelNetDataAccess.GetFullLabelSectionsAsync(DrugLabel.DrugLabelId);
            // A null result becomes an empty sequence, so bindings never receive null.
            LabelSections = labelsSections ?? Enumerable.Empty<IFullLabelSection>();
        }
    }
}
