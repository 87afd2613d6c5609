// Stand-in for Xam.Plugin.Share, written from the callers. There is no browser on this device: a
// browser request is written to standard error as "[browser] URL".
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> OpenBrowser(string url);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        static readonly Lazy<IShare> Implementation = new Lazy<IShare>(() => new ShareImplementation());

        public static IShare Current => Implementation.Value;
    }

    public class ShareImplementation : IShare
    {
        public Task<bool> OpenBrowser(string url)
        {
            Console.Error.WriteLine("[browser] " + url);
            return Task.FromResult(true);
        }
    }
}
