/*
 * Shows the privacy policy page in the user's language, using a locale that falls back step by
 * step to English. The constructor takes the language from user settings or, failing that, from
 * the resource culture. Url passes it through GetLocale each time it is read. Back, including the
 * hardware button, pops the modal.
 */
using System;
using System.Linq;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class PrivacyPolicyViewModel : NeoDocumentViewModel
    {
        /// <summary>
        /// Apart from the "en" default, GetLocale only ever returns codes from this list. Regional
        /// entries such as fr-CA keep their region.
        /// </summary>
        private static readonly string[] supportedLanguages = { "da", "de", "es", "fi", "fr", "fr-CA", "it", "nb", "nl", "pt", "sv", "en", "en-GB" };

        
        public string Url => $"https://policies.example/legal/privacy_policy_{GetLocale(countryCode)}.html";

        private string countryCode;

        /// <summary>
        /// Read from Connectivity on each access; no change notification is raised when the network
        /// changes.
        /// </summary>
        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public PrivacyPolicyViewModel(
            IBrandingService brandingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService,
            IDialogService dialogService,
            IStatisticsService statisticsService)
            : base(
                brandingService,
                navigationService,
                settingsService,
                restClientService,
                dialogService,
                statisticsService)
        {
            ViewTitle = Resource.Menu_PrivacyPolicy_Option;
            BackCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                });
            });

            // Can end up null when neither the settings nor a culture provides a value; GetLocale
            // then returns "en".
            this.countryCode = settingsService?.UserSettings?.Language ?? Resource.Culture?.TwoLetterISOLanguageName;
        }

        internal static string GetLocale(string countryCode)
        {

            string locale;

            // Examples: "fr-CA" matches as is and yields "fr-ca". For "de-AT" the full match fails
            // but the "de" prefix matches. "ja" and null fall through to "en". Matching ignores
            // case, and the result is lowercased.
            if (supportedLanguages.Contains(countryCode, StringComparer.OrdinalIgnoreCase))
            {
                locale = countryCode;
            }
            else if (supportedLanguages.Contains(countryCode?.Split("-")[0], StringComparer.OrdinalIgnoreCase))
            {
                locale = countryCode.Split("-")[0];
            }
            else
            {
                locale = "en";
            }

            return locale.ToLower();

        }

        public override bool OnBackButtonPressed(Action callback)
        {
            BackCommand.Execute(null);
            return true;
        }
    }
}
