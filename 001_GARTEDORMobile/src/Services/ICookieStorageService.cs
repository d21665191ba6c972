/*
 * Cookie store that works on CookieContainer objects for a target Uri and on outgoing
 * HttpRequestMessage instances; IKDSHttpClient.ConfiguredNativeClient receives an instance
 * together with a useCookie flag.
 */
using System.Net;
using System.Net.Http;
using System;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using Polly;
using Xamarin.Essentials;
using System.Security.Cryptography;

namespace GARTEDOR.Mobile.Services
{
    public interface ICookieStorageService
    {
        void Reset();
        void UpdateCookies(CookieContainer cookieContainer, Uri targetUri);
        CookieContainer GenerateCookieContainer(Uri targetUri);
        void ApplyRecentCookies(CookieContainer cookieContainer, HttpRequestMessage request);
    }
}
