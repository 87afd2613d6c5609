/*
 * Pill identifier result and prompt texts.
 */
namespace ValroNix.Core.Config
{
    public static class PillIdentifierLabels
    {
        public const string NoResultFound = "No Result Found";
        /// <summary>
        /// Starts with a space so a count can be put in front, e.g. "3" gives "3 Results Found
        /// &gt;".
        /// </summary>
        public const string ResultFound = " Results Found >";
        public const string SelectAttribute = "Select attribute(s) to see result";
    }
}
