using System.Linq;

namespace GARTEDOR.Mobile.Core
{
    public static class Applinks
    {
        /// <summary>
        /// A web link opens a screen of the app only when its query names one of the supported
        /// relay states.
        /// </summary>
        public static bool IsLinkSupported(string query) => !string.IsNullOrEmpty(query) && Constants.SupportedApplinks.Any(query.Contains);
    }
}
