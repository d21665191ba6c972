using System;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Essentials;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// Terms and conditions, opened modally from the welcome page: the legal page for the user's
    /// language, with the same locale choice as the privacy policy.
    /// </summary>
    public class TermsAndConditionsViewModel : NeoDocumentViewModel
    {
        private readonly string countryCode;

        public string Url => $"{Constants.URL_LEGAL_STATIC_FILES}/terms_and_conditions_{PrivacyPolicyViewModel.GetLocale(countryCode)}.html";

        public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public TermsAndConditionsViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService,
            IStatisticsService statisticsService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            // Back closes the modal page.
            ShowModalBack = true;
            countryCode = settingsService?.UserSettings?.Language ?? Resource.Culture?.TwoLetterISOLanguageName;
        }

        public override bool OnBackButtonPressed(Action callback)
        {
            BackCommand.Execute(null);
            return true;
        }
    }
}
