/*
 * Supplies a base address string through its one method.
 */
namespace ValroNix.Core.Controls.Interfaces
{
    public interface IBaseUrl
    {
        string Get();
    }
}
