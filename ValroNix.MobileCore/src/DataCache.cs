using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;

namespace ValroNix.MobileCore
{
    /// <summary>
    /// Tells whether the Cache holds a live entry under a key.
    /// </summary>
    public static class DataCache
    {
        public static async Task<bool> ExistsAsync(string key)
        {
            var keys = await BlobCache.LocalMachine.GetAllKeys();
            return keys.Contains(key);
        }
    }
}
