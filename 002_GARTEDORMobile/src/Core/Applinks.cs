using System.Linq;

namespace GARTEDOR.Mobile.Core
{
    public static class Applinks
    {
        /// <summary>
        /// A web link is supported when its query names one of the supported relay states: the app
        /// then just opens as it is. Any other link is answered with the unsupported-link message.
        /// </summary>
        public static bool IsLinkSupported(string query) => !string.IsNullOrEmpty(query) && Constants.SupportedApplinks.Any(query.Contains);
    }
}
