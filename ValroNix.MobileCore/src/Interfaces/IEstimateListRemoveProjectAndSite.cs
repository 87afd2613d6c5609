using System.Threading.Tasks;

namespace ValroNix.MobileCore.Interfaces
{
    /// <summary>
    /// Asks the user whether to clear the estimate list's project and site; true clears them.
    /// </summary>
    public interface IEstimateListRemoveProjectAndSite
    {
        Task<bool> RemoveProjectAndSite();
    }
}
