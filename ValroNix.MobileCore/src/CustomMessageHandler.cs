/*
 * Sends HTTP requests through the native handler, setting each request to HTTP/1.1 first and
 * returning the response unchanged.
 */
using ModernHttpClient;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ValroNix.MobileCore
{
    public class CustomMessageHandler : NativeMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync (HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Version = new Version (1, 1);

            // ConfigureAwait(false) keeps the continuation off the caller's context.
            var response = await base.SendAsync (request, cancellationToken).ConfigureAwait (false);

            return response;
        }
    }
}
