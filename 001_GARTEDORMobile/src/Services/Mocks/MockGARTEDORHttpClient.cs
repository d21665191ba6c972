/*
 * Implements IKDSHttpClient without building any HttpClient: ConfiguredNativeClient throws
 * NotSupportedException whatever token retriever, cookie service or base address it is given.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockGARTEDORHttpClient : IKDSHttpClient
    {
        public MockGARTEDORHttpClient()
        {
        }

        public HttpClient ConfiguredNativeClient(Func<Task<string>> tokenRetriever, ICookieStorageService cookieService, Uri baseAddress, bool useCookie = true)
        {
            throw new NotSupportedException();
        }
    }
}
