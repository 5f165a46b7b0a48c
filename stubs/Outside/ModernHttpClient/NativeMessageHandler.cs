// Stand-in for ModernHttpClient (not served here): the framework's HttpClientHandler, with caching off and a
// per-request timeout.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        /// <summary>Asks servers and proxies for a fresh response on every request.</summary>
        public bool DisableCaching { get; set; }

        /// <summary>How long a request may take before it is cancelled; null waits as long as the client does.</summary>
        public TimeSpan? Timeout { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (DisableCaching)
            {
                request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
            }

            if (Timeout == null)
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }

            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeout.CancelAfter(Timeout.Value);
                try
                {
                    return await base.SendAsync(request, timeout.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException e) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException($"The request timed out after {Timeout.Value.TotalSeconds} seconds.", new TimeoutException(e.Message, e));
                }
            }
        }
    }
}
