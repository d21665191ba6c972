/*
 * Builds the HttpClient for API calls on Android and registers it with the Xamarin.Forms
 * dependency service. ConfiguredNativeClient creates a handler that holds the token retriever and
 * a cookie container for the base address. OptimisedHandler then sets up the proxy, decompression
 * and cookies, and the client gets a User-Agent and Accept-Encoding headers.
 */
using System;
using Java.Lang;
using GARTEDOR.Mobile.Droid;
using GARTEDOR.Mobile.Services;
using Refit;
using Xamarin.Forms;
using System.Reflection;
using Device = Xamarin.Forms.Device;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Threading.Tasks;

[assembly: Dependency(typeof(GARTEDORHttpClient))]

namespace GARTEDOR.Mobile.Services
{
    public class GARTEDORHttpClient : IKDSHttpClient
    {
        /// <summary>
        /// Read once per process from the Refit assembly and put into every User-Agent header.
        /// </summary>
        private static string RefitVersion = Assembly.GetAssembly(typeof(RestService)).GetName().Version.ToString();
        private static HttpClient NativeClient { get; set; }

        HttpClient IKDSHttpClient.ConfiguredNativeClient(Func<Task<string>> tokenRetriever, ICookieStorageService cookieService, Uri baseAddress, bool useCookie)
        {
            var handler = new GARTEDORHttpClientHandler(tokenRetriever) { Container = cookieService.GenerateCookieContainer(baseAddress), CookieService = cookieService };
            var httpClient = new HttpClient(OptimisedHandler(handler, baseAddress, useCookie)) { BaseAddress = baseAddress };
            httpClient.DefaultRequestHeaders.Add("User-Agent", $"Refit {Device.Idiom}/{RefitVersion}");
            // The static NativeClient is replaced on each call, so it holds only the most recently
            // configured client.
            NativeClient = httpClient;
            AddRequestHeaders(NativeClient);
            return NativeClient;
        }

        private HttpClient AddRequestHeaders(HttpClient client)
        {
            // These match the AutomaticDecompression flags set in OptimisedHandler, so compressed
            // responses reach callers already decoded.
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
            return client;
        }

        private HttpClientHandler OptimisedHandler(HttpClientHandler handler, Uri baseAddress, bool useCookie)
        {
            // The proxy comes from Android's Java system properties, not from .NET settings.
            if (handler.SupportsProxy)
            {
                handler.UseProxy = true;
                handler.Proxy = GetProxySettings();
            }
            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            if (baseAddress != null)
            {
                // The cast only works because ConfiguredNativeClient always passes a
                // GARTEDORHttpClientHandler. Cookies are attached only when a base address exists,
                // and the container was built for that address.
                handler.CookieContainer = (handler as GARTEDORHttpClientHandler).Container;
                handler.UseCookies = useCookie;
            }
            return handler;
        }
        private WebProxy GetProxySettings()
        {
            var httpProxyHost = JavaSystem.GetProperty("http.proxyHost");
            var httpProxyPort = JavaSystem.GetProperty("http.proxyPort");
            // The proxy host and port must both be present, or no proxy object is built.
            if (string.IsNullOrEmpty(httpProxyHost) || string.IsNullOrEmpty(httpProxyPort))
            {
                return null;
            }
            return new WebProxy($"{httpProxyHost}:{httpProxyPort}");
        }

    }
}
