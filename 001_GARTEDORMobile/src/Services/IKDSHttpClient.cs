/*
 * Returns an HttpClient for a base address, given an async token callback and a cookie service;
 * useCookie defaults to true.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public interface IKDSHttpClient
    {
        HttpClient ConfiguredNativeClient(Func<Task<string>> tokenRetriever, ICookieStorageService cookieService, Uri baseAddress, bool useCookie = true);
    }
}
