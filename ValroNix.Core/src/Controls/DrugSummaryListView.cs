using ValroNix.Core.Areas.Drugs.Views;
using ValroNix.Core.Areas.Interactions.Views;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    /// <summary>
    /// List view for one drug summary. It holds bindable styling for section headers, sub-section
    /// headers and section content, the header state strings, and the actions that open labels and
    /// interactions. Within this class only SectionHeaderFont reads any of the styling values.
    /// </summary>
    public class DrugSummaryListView : ListView
    {
        #region --- Properties ---

        /// <summary>
        /// Special header used for showing the selected drug label header in compare drugs
        /// </summary>
        public static readonly BindableProperty SelectedHeaderProperty = BindableProperty.Create("SelectedHeader", typeof(string), typeof(DrugSummaryListView), string.Empty, BindingMode.OneWay);
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string SelectedHeader
        {
            get { return (string)GetValue(SelectedHeaderProperty); }
            set { SetValue(SelectedHeaderProperty, value); }
        }

        /// <summary>
        /// Special header used for showing the collapsed section title if some specific section is selected
        /// </summary>
        public static readonly BindableProperty CollapsedHeaderProperty = BindableProperty.Create("CollapsedHeader", typeof(string), typeof(DrugSummaryListView), string.Empty, BindingMode.OneWay);
        public string CollapsedHeader
        {
            get { return (string)GetValue(CollapsedHeaderProperty); }
            set { SetValue(CollapsedHeaderProperty, value); }
        }

        /// <summary>
        /// Main Header Title used for the Drug Summary Content Views (Bookmarks, Partial Match, Keyword Search)
        /// </summary>
        public static readonly BindableProperty JumpToHeaderProperty = BindableProperty.Create("JumpToHeader", typeof(string), typeof(DrugSummaryListView), "0|0", BindingMode.OneWay);
        /// <summary>
        /// Defaults to "0|0", two parts split by a pipe, so it is never empty before it is first
        /// set. Listeners are notified only when the new string differs from the current one.
        /// </summary>
        public string JumpToHeader
        {
            get { return (string)GetValue(JumpToHeaderProperty); }
            set { SetValue(JumpToHeaderProperty, value); }
        }

        /// <summary>
        /// Section List string used to retrigger the header binding
        /// </summary>
        public static readonly BindableProperty SectionReloadProperty = BindableProperty.Create("SectionReload", typeof(string), typeof(DrugSummaryListView), "0|", BindingMode.OneWay);
        /// <summary>
        /// Defaults to "0|". A bindable property raises no change when set to an equal value, so
        /// each reload must pass a string that differs from the current one. Setting "0|" again
        /// while it already holds "0|" does nothing.
        /// </summary>
        public string SectionReload
        {
            get { return (string)GetValue(SectionReloadProperty); }
            set { SetValue(SectionReloadProperty, value); }
        }

        /// <summary>
        /// Text color used for ListView section headers. Defaults to Color.Default.
        /// </summary>
        public static readonly BindableProperty SectionHeaderTextColorProperty = BindableProperty.Create("SectionHeaderTextColor", typeof(Color), typeof(DrugSummaryListView), Color.Default, BindingMode.OneWay);
        public Color SectionHeaderTextColor
        {
            get { return (Color)GetValue(SectionHeaderTextColorProperty); }
            set { SetValue(SectionHeaderTextColorProperty, value); }
        }

        /// <summary>
        /// Height used for ListView section headers. Defaults to 0.
        /// </summary>
        public static readonly BindableProperty SectionHeaderHeightProperty = BindableProperty.Create("SectionHeaderHeight", typeof(double), typeof(DrugSummaryListView), 0D, BindingMode.OneWay);
        public double SectionHeaderHeight
        {
            get { return (double)GetValue(SectionHeaderHeightProperty); }
            set { SetValue(SectionHeaderHeightProperty, value); }
        }

        /// <summary>
        /// Background Color used for ListView section headers. Defaults to Color.Default.
        /// </summary>
        public static readonly BindableProperty SectionHeaderBackgroundColorProperty = BindableProperty.Create("SectionHeaderBackgroundColor", typeof(Color), typeof(DrugSummaryListView), Color.Default, BindingMode.OneWay);
        public Color SectionHeaderBackgroundColor
        {
            get { return (Color)GetValue(SectionHeaderBackgroundColorProperty); }
            set { SetValue(SectionHeaderBackgroundColorProperty, value); }
        }

        /// <summary>
        /// BorderColor used for ListView section headers. Defaults to Color.Default.
        /// </summary>
        public static readonly BindableProperty SectionHeaderBorderColorProperty = BindableProperty.Create("SectionHeaderBorderColor", typeof(Color), typeof(DrugSummaryListView), Color.Default, BindingMode.OneWay);
        public Color SectionHeaderBorderColor
        {
            get { return (Color)GetValue(SectionHeaderBorderColorProperty); }
            set { SetValue(SectionHeaderBorderColorProperty, value); }
        }

        /// <summary>
        /// Width used for ListView section header borders. Defaults to 0.
        /// </summary>
        public static readonly BindableProperty SectionHeaderBorderWidthProperty = BindableProperty.Create("SectionHeaderBorderWidth", typeof(double), typeof(DrugSummaryListView), 0D, BindingMode.OneWay);
        public double SectionHeaderBorderWidth
        {
            get { return (double)GetValue(SectionHeaderBorderWidthProperty); }
            set { SetValue(SectionHeaderBorderWidthProperty, value); }
        }

        /// <summary>Holds the FontSize for the section header.</summary>
        /// <value>The FontSize property gets/sets the value of the backing field, FontSizeProperty.</value>
        public static BindableProperty SectionHeaderFontSizeProperty = BindableProperty.Create("SectionHeaderFontSize", typeof(double), typeof(DrugSummaryListView), Device.GetNamedSize(NamedSize.Default, typeof(Label)), BindingMode.OneWay);
        /// <summary>
        /// The default comes from Device.GetNamedSize once, when the static field is initialised on
        /// the running platform. Later instances reuse that same number.
        /// </summary>
        public double SectionHeaderFontSize
        {
            get { return (double)GetValue(SectionHeaderFontSizeProperty); }
            set { SetValue(SectionHeaderFontSizeProperty, value); }
        }

        /// <summary>Holds the FontAttributes for the section header.</summary>
        /// <value>The FontAttributes property gets/sets the value of the backing field, FontAttributesProperty.</value>
        public static BindableProperty SectionHeaderFontAttributesProperty = BindableProperty.Create("SectionHeaderFontAttributes", typeof(FontAttributes), typeof(DrugSummaryListView), FontAttributes.None);
        /// <summary>
        /// Created without an explicit mode, so it uses the default binding mode, which is OneWay.
        /// </summary>
        public FontAttributes SectionHeaderFontAttributes
        {
            get { return (FontAttributes)GetValue(SectionHeaderFontAttributesProperty); }
            set { SetValue(SectionHeaderFontAttributesProperty, value); }
        }

        /// <summary>Holds the FontFamily for the section header.</summary>
        /// <value>The FontFamily property gets/sets the value of the backing field, FontFamilyProperty.</value>
        public static BindableProperty SectionHeaderFontFamilyProperty = BindableProperty.Create("SectionHeaderFontFamily", typeof(string), typeof(DrugSummaryListView), Font.Default.FontFamily, BindingMode.OneWay);
        public string SectionHeaderFontFamily
        {
            get { return (string)GetValue(SectionHeaderFontFamilyProperty); }
            set { SetValue(SectionHeaderFontFamilyProperty, value); }
        }

        /// <summary>
        /// Built anew from the three font properties on each read, and not bindable itself.
        /// Changing the family, size or attributes raises no change notification for
        /// SectionHeaderFont, so readers must query it again. Example: the default family with size
        /// 18 and Bold gives a bold size-18 font of the default family.
        /// </summary>
        public Font SectionHeaderFont
        {
            get { return Font.OfSize(SectionHeaderFontFamily, SectionHeaderFontSize).WithAttributes(SectionHeaderFontAttributes); }
        }

        /// <summary>
        /// Text color used for ListView section headers that are set to be disabled. Defaults to Color.Default.
        /// </summary>
        public static BindableProperty DisabledSectionHeaderTextColorProperty = BindableProperty.Create("DisabledSectionHeaderTextColor", typeof(Color), typeof(DrugSummaryListView), Color.Default, BindingMode.OneWay);
        public Color DisabledSectionHeaderTextColor
        {
            get { return (Color)GetValue(DisabledSectionHeaderTextColorProperty); }
            set { SetValue(DisabledSectionHeaderTextColorProperty, value); }
        }

        /// <summary>
        /// Background color used for ListView section headers that are disabled. Defaults to Color.Default.
        /// </summary>
        public static BindableProperty DisabledSectionHeaderBackgroundColorProperty = BindableProperty.Create("DisabledSectionHeaderBackgroundColor", typeof(Color), typeof(DrugSummaryListView), Color.Default, BindingMode.OneWay);
        public Color DisabledSectionHeaderBackgroundColor
        {
            get { return (Color)GetValue(DisabledSectionHeaderBackgroundColorProperty); }
            set { SetValue(DisabledSectionHeaderBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Text color property used for Section title cells that occur within the ListView control. Typically , section title
        /// is the header text followed by main content text. This is the color used for the section title.
        /// </summary>
        public static BindableProperty SectionContentTextColorProperty = BindableProperty.Create("SectionContentTextColor", typeof(string), typeof(DrugSummaryListView), "black", BindingMode.OneWay);
        /// <summary>
        /// Unlike the Color properties, this is plain text defaulting to "black". Nothing here
        /// parses or checks it, so any string is stored as given.
        /// </summary>
        public string SectionContentTextColor
        {
            get { return (string)GetValue(SectionContentTextColorProperty); }
            set { SetValue(SectionContentTextColorProperty, value); }
        }

        /// <summary>
        /// FontSize property used for Section title cells that occur within the ListView control. Typically , section title
        /// is the header text followed by main content text. This is the fontsize used for the section title.
        /// </summary>
        public static BindableProperty SectionContentFontSizeProperty = BindableProperty.Create("SectionContentFontSize", typeof(string), typeof(DrugSummaryListView), "15pt", BindingMode.OneWay);
        /// <summary>
        /// A string that includes its unit, defaulting to "15pt", rather than a double like
        /// SectionHeaderFontSize. The value is stored unchecked.
        /// </summary>
        public string SectionContentFontSize
        {
            get { return (string)GetValue(SectionContentFontSizeProperty); }
            set { SetValue(SectionContentFontSizeProperty, value); }
        }

        /// <summary>
        /// Background color property used for Section title cells that occur within the ListView control. Typically , section title
        /// is the header text followed by main content text. This is the background color used for the section title.
        /// </summary>
        public static BindableProperty SectionContentBackgroundColorProperty = BindableProperty.Create("SectionContentBackgroundColor", typeof(Color), typeof(DrugSummaryListView), Color.Default, BindingMode.OneWay);
        public Color SectionContentBackgroundColor
        {
            get { return (Color)GetValue(SectionContentBackgroundColorProperty); }
            set { SetValue(SectionContentBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Font size of the child section header used for ListView. Defaults to default native NamedSize.
        /// </summary>
        public static BindableProperty SubSectionHeaderFontSizeProperty = BindableProperty.Create("SubSectionHeaderFontSize", typeof(double), typeof(DrugSummaryListView), Device.GetNamedSize(NamedSize.Default, typeof(Label)), BindingMode.OneWay);
        public double SubSectionHeaderFontSize
        {
            get { return (double)GetValue(SubSectionHeaderFontSizeProperty); }
            set { SetValue(SubSectionHeaderFontSizeProperty, value); }
        }

        /// <summary>
        /// Text color used for ListView child section headers. Defaults to "blue".
        /// </summary>
        public static BindableProperty SubSectionHeaderTextColorProperty = BindableProperty.Create("SubSectionHeaderTextColor", typeof(string), typeof(DrugSummaryListView), "blue", BindingMode.OneWay);
        /// <summary>
        /// Text rather than Color, defaulting to "blue", and stored unchecked like
        /// SectionContentTextColor.
        /// </summary>
        public string SubSectionHeaderTextColor
        {
            get { return (string)GetValue(SubSectionHeaderTextColorProperty); }
            set { SetValue(SubSectionHeaderTextColorProperty, value); }
        }

        /// <summary>
        /// Indicator if the Drug Summary is currently in Compare Drugs mode
        /// </summary>
        public bool IsCompareMode { get; set; }

        /// <summary>
        /// The drug summary shown by this list.
        /// </summary>
        public IDrugSummaryInfo DrugSummaryItem { get; set; }

        /// <summary>
        /// The db drug labels of the drug summary.
        /// </summary>
        public List<DbDrugLabel> DrugLabels = new List<DbDrugLabel>();

        #endregion --- Properties ---

        #region --- View Actions ---
        /// <summary>
        /// Opens the single-label view only when exactly one label is held. Any other count,
        /// including zero, opens the multiple-labels view with the whole list, so an empty list
        /// still navigates. DrugSummaryItem is passed as is, null included. The push is started but
        /// not awaited, so the method returns before the page appears.
        /// </summary>
        public void OnFullLabelClicked()
        {
            if (DrugLabels.Count == 1)
                Navigation.PushAsync(new FullLabelListView(DrugSummaryItem, DrugLabels.First()));
            else
                Navigation.PushAsync(new MultipleFullLabelsView(DrugSummaryItem, DrugLabels));
        }

        /// <summary>
        /// Opens the checker for the current DrugSummaryItem whatever DrugLabels holds. As with the
        /// label action, the push is not awaited.
        /// </summary>
        public void OnDrugInteractionsClicked()
        {
            Navigation.PushAsync(new InteractionCheckerView(DrugSummaryItem));
        }
        #endregion --- View Actions ---
    }
}
