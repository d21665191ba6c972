using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// Body of POST /TokenAccessActivation: the activation code (or SSO token) and the device.
    /// </summary>
    public class ActivationModel
    {
        public string ActivationCode { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceOS { get; set; }
        public string DeviceType { get; set; }
        public ActivationDurations Duration { get; set; }
        /// <summary>
        /// PKCE verifier of an SSO activation; null for a code activation.
        /// </summary>
        public string CodeVerifier { get; set; }
    }
}
