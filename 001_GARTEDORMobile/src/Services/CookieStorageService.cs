using System;
using System.Net;
using System.Net.Http;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// The session's cookies, shared by the REST clients and the web views: each gets its own
    /// container, filled from this store, and hands back what the server set.
    /// </summary>
    public class CookieStorageService : ICookieStorageService
    {
        private CookieContainer storage = new CookieContainer();

        public void Reset()
        {
            storage = new CookieContainer();
        }

        /// <summary>
        /// Keeps the cookies the container holds for targetUri, replacing stored ones of the same
        /// name, domain and path.
        /// </summary>
        public void UpdateCookies(CookieContainer cookieContainer, Uri targetUri)
        {
            storage.Add(cookieContainer.GetCookies(targetUri));
        }

        public CookieContainer GenerateCookieContainer(Uri targetUri)
        {
            var cookieContainer = new CookieContainer();
            cookieContainer.Add(storage.GetCookies(targetUri));
            return cookieContainer;
        }

        /// <summary>
        /// Puts the stored cookies for the request's address into the container, so a request
        /// carries the cookies another client received since the container was made.
        /// </summary>
        public void ApplyRecentCookies(CookieContainer cookieContainer, HttpRequestMessage request)
        {
            cookieContainer.Add(storage.GetCookies(request.RequestUri));
        }
    }
}
