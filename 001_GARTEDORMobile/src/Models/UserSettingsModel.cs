/*
 * Keeps user settings as bindable properties whose setters skip unchanged values and otherwise
 * raise change notifications, including for the computed properties that read them. UpdateWith
 * stores a raw JSON string, then parses it into a dictionary and copies recognised keys onto the
 * properties and onto AnalyticsConfig. The welcome text and the expiry checks are computed on
 * every read instead of being stored.
 */
using System;
using System.Collections.Generic;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Resources;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
    public class UserSettingsModel : Model
    {
        public UserModel User { get; }
        public AnalyticsConfigModel AnalyticsConfig { get; }

        bool _hasSupervision;
        public bool HasSupervision
        {
            get => _hasSupervision;
            set
            {
                // Returning early on an equal value means no notification fires; every stored
                // property below follows this pattern.
                if (_hasSupervision == value)
                    return;

                _hasSupervision = value;
                OnPropertyChanged();
            }
        }

        string _title;
        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison means a change of letter case alone counts as a new value.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                // WelcomeMessage is built from this value, so bindings to it must be told to
                // refresh too.
                OnPropertyChanged(nameof(WelcomeMessage));
                OnPropertyChanged();
            }
        }

        string _firstname;
        public string Firstname
        {
            get => _firstname;
            set
            {
                if (string.Equals(_firstname, value, StringComparison.Ordinal))
                    return;

                _firstname = value;
                OnPropertyChanged(nameof(WelcomeMessage));
                OnPropertyChanged();
            }
        }

        string _lastName;
        public string LastName
        {
            get => _lastName;
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                    return;

                _lastName = value;
                OnPropertyChanged(nameof(WelcomeMessage));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built on each read from the welcome resource text, appending each non-empty part after a
        /// space and ending with a period; Title "Dr", empty Firstname and LastName "X" give the
        /// resource text followed by " Dr X.".
        /// </summary>
        public string WelcomeMessage
        {
            get
            {
                string welcomeMsg = Resource.MessageBox_SSO_Welcome;
                if (!string.IsNullOrEmpty(Title))
                {
                    welcomeMsg += " " + Title;
                }
                if (!string.IsNullOrEmpty(Firstname))
                {
                    welcomeMsg += " " + Firstname;
                }
                if (!string.IsNullOrEmpty(LastName))
                {
                    welcomeMsg += " " + LastName;
                }
                return welcomeMsg + ".";
            }
        }

        bool _isOcrEnabled;
        public bool IsOcrEnabled
        {
            get => _isOcrEnabled;
            set
            {
                if (_isOcrEnabled == value)
                    return;

                _isOcrEnabled = value;
                OnPropertyChanged();
            }
        }

        string _language;
        public string Language
        {
            get => _language;
            set
            {
                if (string.Equals(_language, value, StringComparison.Ordinal))
                    return;

                _language = value;
                OnPropertyChanged();
            }
        }

        DematSpecificProcesses _dematProcess;
        public DematSpecificProcesses DematProcess
        {
            get => _dematProcess;
            set
            {
                if (_dematProcess == value)
                    return;

                _dematProcess = value;
                OnPropertyChanged();
            }
        }

        string _userSettingsJsonContent;
        public string UserSettingsJsonContent
        {
            get => _userSettingsJsonContent;
            set
            {
                if (string.Equals(_userSettingsJsonContent, value, StringComparison.Ordinal))
                    return;

                _userSettingsJsonContent = value;
                OnPropertyChanged();
            }
        }

        string _webAppUrl;
        public string WebAppUrl
        {
            get => _webAppUrl;
            set
            {
                if (string.Equals(_webAppUrl, value, StringComparison.Ordinal))
                    return;

                _webAppUrl = value;
                OnPropertyChanged();
            }
        }

        string _neoUIHomeURL;
        public string NeoUIHomeURL
        {
            get => _neoUIHomeURL;
            set
            {
                if (string.Equals(_neoUIHomeURL, value, StringComparison.Ordinal))
                    return;

                _neoUIHomeURL = value;
                OnPropertyChanged();
            }
        }

        DateTime _authenticationFactorExpirationDate;
        [JsonProperty(ItemConverterType = typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
        public DateTime AuthenticationFactorExpirationDate
        {
            get => _authenticationFactorExpirationDate;
            set
            {
                // DateTime.Equals compares ticks only, so the same instant with a different Kind
                // counts as unchanged.
                if (DateTime.Equals(_authenticationFactorExpirationDate, value))
                    return;

                _authenticationFactorExpirationDate = value;
                // The four computed expiry properties all derive from this date, so each gets its
                // own notification before the date itself.
                OnPropertyChanged(nameof(IsAuthenticationFactorExpired));
                OnPropertyChanged(nameof(TimeToExpiry));
                OnPropertyChanged(nameof(ShowExpirationWarning));
                OnPropertyChanged(nameof(ExpirationMessage));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed against the local clock at each read, so it turns true as time passes the date
        /// without any change notification.
        /// </summary>
        public bool IsAuthenticationFactorExpired => AuthenticationFactorExpirationDate <= DateTime.Now;

        /// <summary>
        /// A negative TimeToExpiry, meaning already expired, also passes this check, so the warning
        /// stays on after expiry.
        /// </summary>
        public bool ShowExpirationWarning => TimeToExpiry <= Constants.Activation_Expiration_Warning_Duration;
        public TimeSpan TimeToExpiry => AuthenticationFactorExpirationDate - DateTime.Now;
        public string ExpirationMessage
        {
            get
            {
                // Days truncates toward zero: 0.9 days left gives 0 and the today message, 2.5
                // days gives 2, and an expired date such as -1.5 days gives -1 and also lands
                // here.
                if (TimeToExpiry.Days <= 0)
                {
                    return Resource.Activation_Expiration_TodayMessage;
                }
                return string.Format(Resource.Activation_Expiration_Message, TimeToExpiry.Days);
            }
        }

        /// <summary>
        /// User and AnalyticsConfig are get-only and created here once; later updates change their
        /// contents rather than replace them.
        /// </summary>
        public UserSettingsModel()
        {
            User = new UserModel();
            AnalyticsConfig = new AnalyticsConfigModel();
        }

        public void UpdateWith(string userSettingsJson)
        {
            // The raw JSON must be stored first because DeserializeUserSettings reads it back from
            // UserSettingsJsonContent instead of taking a parameter.
            UserSettingsJsonContent = userSettingsJson;
            DeserializeUserSettings();
        }

        void DeserializeUserSettings()
        {
            // Values arrive as dynamic JSON tokens; a key missing from the JSON leaves its
            // property at the previous value, except the demat process and analytics settings,
            // which are reset.
            var result = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(UserSettingsJsonContent);

            if (Extensions.KeyIsPresentAndNotNull(result, "isOcrEnabled"))
                IsOcrEnabled = bool.Parse(result["isOcrEnabled"].ToString());

            if (Extensions.KeyIsPresentAndNotNull(result, "title"))
                Title = result["title"];

            if (Extensions.KeyIsPresentAndNotNull(result, "firstName"))
                Firstname = result["firstName"];

            if (Extensions.KeyIsPresentAndNotNull(result, "lastName"))
                LastName = result["lastName"];

            if (Extensions.KeyIsPresentAndNotNull(result, "language"))
                Language = result["language"];

            // Reset first so JSON without this key clears a value kept from an earlier update.
            DematProcess = DematSpecificProcesses.None;
            if (Extensions.KeyIsPresentAndNotNull(result, "dematerializationSpecificProcess"))
            {
                var dematValue = result["dematerializationSpecificProcess"];
                DematProcess = EnumExtension.TryParseEnum<DematSpecificProcesses>(dematValue);
            }

            if (!Extensions.KeyIsPresentAndNotNull(result, "analyticsEnabled"))
            {
                // Without analyticsEnabled, analytics is switched off and the key cleared, and the
                // method returns here.
                AnalyticsConfig.Key = string.Empty;
                AnalyticsConfig.Enabled = false;
                return;
            }
            AnalyticsConfig.Enabled = bool.Parse(result["analyticsEnabled"].ToString());
            // If analyticsKey is absent, Key keeps whatever value it had before.
            if (Extensions.KeyIsPresentAndNotNull(result, "analyticsKey"))
                AnalyticsConfig.Key = result["analyticsKey"].ToString();
        }
    }
}
