using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Fills the CSRF header of the requests that carry it (the Refit interfaces declare it
    /// empty) with the token the retriever gives when the request is sent, and shares the
    /// session's cookies with the other clients through the cookie service.
    /// </summary>
    public class GARTEDORHttpClientHandler : HttpClientHandler
    {
        const string TokenHeader = "X-Request-Verification-Token";
        readonly Func<Task<string>> tokenRetriever;

        public GARTEDORHttpClientHandler(Func<Task<string>> tokenRetriever)
        {
            this.tokenRetriever = tokenRetriever;
        }

        /// <summary>
        /// The cookies of the session, built for the client's base address.
        /// </summary>
        public CookieContainer Container { get; set; }

        public ICookieStorageService CookieService { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Headers.Contains(TokenHeader))
            {
                var token = await tokenRetriever().ConfigureAwait(false);
                request.Headers.Remove(TokenHeader);
                request.Headers.TryAddWithoutValidation(TokenHeader, token);
            }
            if (UseCookies)
            {
                CookieService.ApplyRecentCookies(Container, request);
            }
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (UseCookies)
            {
                CookieService.UpdateCookies(Container, request.RequestUri);
            }
            return response;
        }
    }
}
