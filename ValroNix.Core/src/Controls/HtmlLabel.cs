/*
 * Label that treats a fixed set of simple tags in its Text as markup. It can return the text with
 * those tags stripped, or a list of ranges giving each tagged span's position in the stripped
 * text. Both methods repeatedly find the leftmost supported start tag, remove it, then remove the
 * first matching end tag after it, until no start tag remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
    public class HtmlLabel : SelectableLabel
    {
        //http://forums.xamarin.com/discussion/23984/styling-sub-strings-within-text
        //https://msdn.microsoft.com/en-us/library/hh867657.aspx <-- get @Controls. to work to access custom renderer
        public static HtmlElement[] SupportedElements = new[]
        {
            new HtmlElement("hl"),
            new HtmlElement("b"),
            new HtmlElement("i"),
            new HtmlElement("sub"),
            new HtmlElement("sup"),
        };

        public bool RenderSupportedElementsOnly { get; set; }
        /// <summary>
        /// A one-way bindable colour, defaulting to Color.Default.
        /// </summary>
        public static readonly BindableProperty HighlightTextColorProperty = BindableProperty.Create("HighlightTextColor", typeof(Color), typeof(HtmlLabel), Color.Default, BindingMode.OneWay);

        public HtmlLabel()
        {
            RenderSupportedElementsOnly = true;
        }

        public Color HighlightTextColor
        {
            get { return (Color)GetValue(HighlightTextColorProperty); }
            set { SetValue(HighlightTextColorProperty, value); }
        }

        public string GetCleanedText()
        {
            return GetCleanedText(Text);
        }

        /// <summary>
        /// Strips tags in a loop. For example, "&lt;b&gt;&lt;i&gt;x&lt;/i&gt;&lt;/b&gt;" becomes
        /// "&lt;i&gt;x&lt;/i&gt;" and then "x". End tags are matched case-insensitively, and an
        /// unmatched start tag is simply removed. The loop ends because each pass removes one start
        /// tag.
        /// </summary>
        private string GetCleanedText(string content)
        {
            var startTag = IndexOfSupportedStartTag(content);
            var startIndex = startTag.Item1;
            var startElement = startTag.Item2;

            while (startIndex >= 0)
            {
                //Remove start tag
                content = content.Remove(startIndex, startElement.StartTag.Length);

                //find end tag
                var endTagIndex = content.IndexOf(startElement.EndTag, startIndex, System.StringComparison.OrdinalIgnoreCase);

                //Remove end tag
                if (endTagIndex >= 0)
                    content = content.Remove(endTagIndex, startElement.EndTag.Length);

                startTag = IndexOfSupportedStartTag(content);
                startIndex = startTag.Item1;
                startElement = startTag.Item2;
            }

            return content;
        }

        /// <summary>
        /// Get a list of formatting ranges based on the supported elements
        /// </summary>
        /// <returns></returns>
        public List<FormatRange> GetFormatRanges()
        {
            var ranges = new List<FormatRange>();

            var startTag = IndexOfSupportedStartTag(Text);
            var startIndex = startTag.Item1;
            var startElement = startTag.Item2;

            string content = Text;


            while (startIndex >= 0)
            {
                // Start tags are handled leftmost first, so earlier ones are already removed.
                // Start is therefore an offset into text without the preceding tags.
                var range = new FormatRange { ElementName = startElement.ElementName, Start = startIndex };

                //Remove start tag
                content = content.Remove(startIndex, startElement.StartTag.Length);

                //find end tag
                var endTagIndex = content.IndexOf(startElement.EndTag, startIndex, System.StringComparison.OrdinalIgnoreCase);

                if (endTagIndex < 0)
                {
                    //Didn't find tag, anticipate typing in progress, extend end past end of content
                    endTagIndex = content.Length;
                }
                else
                {
                    //Remove end tag
                    content = content.Remove(endTagIndex, startElement.EndTag.Length);
                }

                //Get the remaining text
                range.Length = GetCleanedText(content.Substring(startIndex, endTagIndex - range.Start)).Length;

                ranges.Add(range);

                startTag = IndexOfSupportedStartTag(content);
                startIndex = startTag.Item1;
                startElement = startTag.Item2;

            }

            return ranges;
        }          

        /// <summary>
        /// Finds each supported start tag case-insensitively from startIndex, drops the misses, and
        /// returns the smallest index with its element. If nothing is found it returns (-1, null),
        /// and callers stop on a negative index.
        /// </summary>
        private Tuple<int, HtmlElement> IndexOfSupportedStartTag(string content, int startIndex = 0)
        {
            var indexOfElement = SupportedElements.Select(elem => Tuple.Create(content.IndexOf(elem.StartTag, startIndex, System.StringComparison.OrdinalIgnoreCase), elem))
                .OrderBy(x=>x.Item1)
                .Where(x => x.Item1 >= 0)
                .FirstOrDefault() ?? Tuple.Create(-1, default(HtmlElement));
            return indexOfElement;
        }
    }
}
