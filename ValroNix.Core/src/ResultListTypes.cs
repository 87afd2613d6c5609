/*
 * Whether a result list holds recent or saved items.
 */
namespace ValroNix.Core
{
    public enum ResultListTypes
    {
        Recent,
        Saved
    }
}
