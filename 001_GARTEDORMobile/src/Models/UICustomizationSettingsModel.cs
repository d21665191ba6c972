/*
 * Holds five string UI settings: header tile background and font colors, plus header, mobile
 * header and mobile splash screen logo values. Each is mapped to a camelCase JSON key through
 * JsonProperty. Setters notify through Model's OnPropertyChanged only when the value changes.
 */
using System;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
    public class UICustomizationSettingsModel : Model
    {
        private string _headerTilesBackgroundColor;

        /// <summary>
        /// Newtonsoft.Json writes this key instead of the C# property name and matches it when
        /// reading.
        /// </summary>
        [JsonProperty(PropertyName = "headerTilesBackgroundColor")]
        public string HeaderTilesBackgroundColor
        {
            get => _headerTilesBackgroundColor;
            set
            {
                // Values are stored exactly as given, with no color format check. Ordinal
                // comparison means a change only in letter case still notifies.
                if (string.Equals(_headerTilesBackgroundColor, value, StringComparison.Ordinal))
                    return;

                _headerTilesBackgroundColor = value;
                OnPropertyChanged(nameof(HeaderTilesBackgroundColor));
            }
        }

        private string _headerTilesFontColor;

        /// <summary>
        /// Same pattern as the background color: stored unchecked and notified only on an ordinal
        /// change.
        /// </summary>
        [JsonProperty(PropertyName = "headerTilesFontColor")]
        public string HeaderTilesFontColor
        {
            get => _headerTilesFontColor;
            set
            {
                if (string.Equals(_headerTilesFontColor, value, StringComparison.Ordinal))
                    return;

                _headerTilesFontColor = value;
                OnPropertyChanged(nameof(HeaderTilesFontColor));
            }
        }

        private string _headerLogoUrl;

        /// <summary>
        /// Stored as a plain string; nothing here checks that the value is well formed.
        /// </summary>
        [JsonProperty(PropertyName = "headerLogoUrl")]
        public string HeaderLogoUrl
        {
            get => _headerLogoUrl;
            set
            {
                if (string.Equals(_headerLogoUrl, value, StringComparison.Ordinal))
                    return;

                _headerLogoUrl = value;
                OnPropertyChanged(nameof(HeaderLogoUrl));
            }
        }

        private string _mobileHeaderLogoUrl;

        /// <summary>
        /// Kept separate from HeaderLogoUrl under its own JSON key, so the two can differ.
        /// </summary>
        [JsonProperty(PropertyName = "mobileHeaderLogoUrl")]
        public string MobileHeaderLogoUrl
        {
            get => _mobileHeaderLogoUrl;
            set
            {
                if (string.Equals(_mobileHeaderLogoUrl, value, StringComparison.Ordinal))
                    return;

                _mobileHeaderLogoUrl = value;
                OnPropertyChanged(nameof(MobileHeaderLogoUrl));
            }
        }

        private string _mobileSplashScreenLogoUrl;

        /// <summary>
        /// Last of the five mapped settings, following the same change-only notification rule.
        /// </summary>
        [JsonProperty(PropertyName = "mobileSplashScreenLogoUrl")]
        public string MobileSplashScreenLogoUrl
        {
            get => _mobileSplashScreenLogoUrl;
            set
            {
                if (string.Equals(_mobileSplashScreenLogoUrl, value, StringComparison.Ordinal))
                    return;

                _mobileSplashScreenLogoUrl = value;
                OnPropertyChanged(nameof(MobileSplashScreenLogoUrl));
            }
        }
    }
}
