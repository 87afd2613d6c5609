using System.Text.RegularExpressions;

namespace ValroNix.Core.Utilities
{
    public static class StringExtensions
    {
        /// <summary>
        /// Typed text as the LIKE searches take it: the wildcards % and _ dropped, runs of spaces
        /// made one, and the ends trimmed. " ator%va  " gives "atorva".
        /// </summary>
        public static string ToSearchString(this string text)
        {
            return Regex.Replace(text.Replace("%", "").Replace("_", ""), @"\s+", " ").Trim();
        }
    }
}
