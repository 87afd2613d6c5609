/*
 * A carousel page that carries bindable styling values for a top scroll bar of buttons: background
 * colour, selected, unselected and selection colours, font size and font attributes. Each value is
 * stored through its static BindableProperty, so it can be set from XAML, styles or bindings. The
 * class only holds these values and adds no layout or behaviour of its own.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class CompareViewPage : CarouselPage
    {
        public CompareViewPage()
        {
        }

        /// <summary>
        /// All colour properties default to Color.Default, which leaves the colour for the platform
        /// to choose until one is set.
        /// </summary>
        public static BindableProperty TopScrollViewBackgroundColorProperty =
            BindableProperty.Create("TopScrollViewBackgroundColor", typeof(Color), typeof(CompareViewPage), Color.Default);

        public Color TopScrollViewBackgroundColor
        {
            get { return (Color) GetValue(TopScrollViewBackgroundColorProperty); }
            set { SetValue(TopScrollViewBackgroundColorProperty, value); }
        }
        
        public static BindableProperty TopScrollViewButtonSelectedColorProperty =
            BindableProperty.Create("TopScrollViewButtonSelectedColor", typeof(Color), typeof(CompareViewPage), Color.Default);

        public Color TopScrollViewButtonSelectedColor
        {
            get { return (Color) GetValue(TopScrollViewButtonSelectedColorProperty); }
            set { SetValue(TopScrollViewButtonSelectedColorProperty, value); }
        }
        
        public static BindableProperty TopScrollViewButtonNotSelectedColorProperty =
            BindableProperty.Create("TopScrollViewButtonNotSelectedColor", typeof(Color), typeof(CompareViewPage), Color.Default);

        public Color TopScrollViewButtonNotSelectedColor
        {
            get { return (Color) GetValue(TopScrollViewButtonNotSelectedColorProperty); }
            set { SetValue(TopScrollViewButtonNotSelectedColorProperty, value); }
        }
        
        public static BindableProperty TopScrollViewSelectionButtonColorProperty =
            BindableProperty.Create("TopScrollViewSelectionButtonColor", typeof(Color), typeof(CompareViewPage), Color.Default);

        public Color TopScrollViewSelectionButtonColor
        {
            get { return (Color) GetValue(TopScrollViewSelectionButtonColorProperty); }
            set { SetValue(TopScrollViewSelectionButtonColorProperty, value); }
        }
        
        /// <summary>
        /// The default font size comes from Device.GetNamedSize for a Label. It is computed once,
        /// when the static field is initialised on first use of the type, not for each page.
        /// </summary>
        public static BindableProperty TopScrollViewButtonFontSizeProperty =
            BindableProperty.Create("TopScrollViewButtonFontSize", typeof(double), typeof(CompareViewPage), Device.GetNamedSize(NamedSize.Default, typeof(Label)));

        public double TopScrollViewButtonFontSize
        {
            get { return (double) GetValue(TopScrollViewButtonFontSizeProperty); }
            set { SetValue(TopScrollViewButtonFontSizeProperty, value); }
        }
        
        /// <summary>
        /// The property is registered under the name TopScrollViewButtonFontAttributes and defaults
        /// to FontAttributes.None, so text is neither bold nor italic unless set.
        /// </summary>
        public static BindableProperty TopScrollViewButtonFontAttributesProperty =
            BindableProperty.Create("TopScrollViewButtonFontAttributes", typeof(FontAttributes), typeof(CompareViewPage), FontAttributes.None);

        /// <summary>
        /// The getter and setter go through TopScrollViewButtonFontAttributesProperty, so a value
        /// set here is the same one a binding to that property sees.
        /// </summary>
        public FontAttributes SectionHeaderFontAttributes
        {
            get { return (FontAttributes) GetValue(TopScrollViewButtonFontAttributesProperty); }
            set { SetValue(TopScrollViewButtonFontAttributesProperty, value); }
        }
    }
}
