// Stand-in for ModernHttpClient's NativeMessageHandler, written from the callers: the platform's
// own HTTP stack is .NET's HttpClientHandler here.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
