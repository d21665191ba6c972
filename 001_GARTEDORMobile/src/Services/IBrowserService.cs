/*
 * LaunchSSOBrowser takes a Uri; SSOToken and SSOErrorMessage are settable strings alongside it.
 */
using System;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public interface IBrowserService
    {
        string SSOErrorMessage { get; set; }
        string SSOToken { get; set; }
        Task LaunchSSOBrowser(Uri url);
    }
}
