using System;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// Answer of GET /Initialize/InitializationInfo: the CSRF token sent back in the
    /// X-Request-Verification-Token header, with its expiry by the server's clock.
    /// </summary>
    public class InitializationInfoModel
    {
        /// <summary>
        /// How long before its expiry the token is renewed.
        /// </summary>
        private static readonly TimeSpan SafetyMargin = TimeSpan.FromMinutes(1);

        public string SecurityTokenValue { get; set; }
        public DateTime SecurityTokenExpirationDate { get; set; }
        public DateTime ServerDate { get; set; }

        /// <summary>
        /// The expiry by the device's clock, which may differ from the server's.
        /// </summary>
        [JsonIgnore]
        public DateTime SpeculativeSafeSecurityTokenExpirationDate { get; set; }

        /// <summary>
        /// Counts the token's lifetime on the server from now, less the margin, and returns this
        /// same instance.
        /// </summary>
        public InitializationInfoModel CalculateExpiration()
        {
            SpeculativeSafeSecurityTokenExpirationDate = DateTime.Now + (SecurityTokenExpirationDate - ServerDate) - SafetyMargin;
            return this;
        }
    }
}
