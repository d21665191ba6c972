using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// Account page, opened modally from Home: settings, privacy policy, the onboarding tour again,
    /// log out and reset of the device. Log out and reset go through AppLogicViewModel.
    /// </summary>
    public class AccountViewModel : ViewModel
    {
        public OnboardingViewModel OnboardingVM { get; }

        public ICommand SettingsCommand { get; }

        public ICommand PrivacyPolicyCommand { get; }

        public ICommand OnboardingCommand { get; }

        public ICommand LogoutCommand { get; }

        public ICommand ResetCommand { get; }

        public AccountViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService,
            IStatisticsService statisticsService, OnboardingViewModel onboardingViewModel)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            ShowModalBack = true;

            // The tour is an overlay on this page: closing it only hides it.
            OnboardingVM = onboardingViewModel;
            OnboardingVM.Mode = OnboardingModes.Settings;
            OnboardingVM.CloseOnboardingCommand = new Command(() => OnboardingVM.ShowOnboarding = false);
            OnboardingCommand = new Command(() => OnboardingVM.ResetAndBuild());

            SettingsCommand = new Command(() => Device.BeginInvokeOnMainThread(async () =>
                await Navigation.PushModalAsync(typeof(SettingsViewModel))));

            PrivacyPolicyCommand = new Command(() => Device.BeginInvokeOnMainThread(async () =>
                await Navigation.PushModalAsync(typeof(PrivacyPolicyViewModel))));

            // Not authenticated any more, so the main page resolves to the login page.
            LogoutCommand = new Command(() =>
            {
                Settings.IsAuthenticated = false;
                MessagingCenter.Send(this, "MSG_APP_NEEDS_MAIN_PAGE");
            });

            ResetCommand = new Command(() => MessagingCenter.Send(this, "MSG_APP_PERFORM_RESET"));
        }
    }
}
