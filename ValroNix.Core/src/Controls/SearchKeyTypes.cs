/*
 * Search keyboard return key choices.
 */
namespace ValroNix.Core.Controls
{
    public enum SearchKeyTypes
    {
        Search,
        Done
    }
}
