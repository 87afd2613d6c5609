using System.Text.RegularExpressions;

namespace ValroNix.Core.Data.Models.Common
{
    /// <summary>
    /// The text a search ran with and the tag that marks it in the result rows (HtmlLabel renders
    /// the HL tag).
    /// </summary>
    public class SearchHelper
    {
        public string HighlightTag { get; set; }
        public string SearchText { get; set; }

        /// <summary>
        /// Wraps each occurrence of the search text, in any case, in the highlight tag: "ator" in
        /// "Atorvastatin" gives "&lt;HL&gt;Ator&lt;/HL&gt;vastatin".
        /// </summary>
        public string Highlight(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(SearchText))
            {
                return text;
            }

            return Regex.Replace(text, Regex.Escape(SearchText), m => $"<{HighlightTag}>{m.Value}</{HighlightTag}>", RegexOptions.IgnoreCase);
        }
    }
}
