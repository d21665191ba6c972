/*
 * Backs the settings page: the biometric login switch and an embedded calendar-sync view model.
 * The constructor copies the current biometric state and type from Settings, then subscribes to
 * Settings.PropertyChanged so later changes update the switch and its label; Dispose removes that
 * subscription. Toggling flips the switch at once, then either asks for biometric authentication
 * or opens PIN verification, and flips the switch back unless authentication succeeded. The stored
 * setting changes only through Settings.EnableBiometrics, called either after authentication or
 * from the PIN page's success callback.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class SettingsViewModel : ViewModel
    {
        private IBiometricsService biometrics;
        private ICommand _toggleBiometricsCommand;
        private string biometricsOptionLabel;
        private bool isBiometricsEnabled;
        private bool isCalendarActivated;
        private CalendarSyncViewModel calendarVM;

        public ICommand ToggleBiometricsCommand
        {
            get => _toggleBiometricsCommand;
            set
            {
                if (Equals(_toggleBiometricsCommand, value))
                {
                    return;
                }

                _toggleBiometricsCommand = value;
                OnPropertyChanged(nameof(ToggleBiometricsCommand));
            }
        }

        public string BiometricsOptionLabel
        {
            get => biometricsOptionLabel;
            set
            {
                if (string.Equals(biometricsOptionLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                biometricsOptionLabel = value;
                OnPropertyChanged(nameof(BiometricsOptionLabel));
            }
        }

        public bool IsBiometricsEnabled
        {
            get => isBiometricsEnabled;
            set
            {
                if (isBiometricsEnabled == value)
                {
                    return;
                }

                isBiometricsEnabled = value;
                OnPropertyChanged(nameof(IsBiometricsEnabled));
            }
        }

        /// <summary>
        /// False when no user is loaded.
        /// </summary>
        public bool HasCalendar => Settings.User?.CanUseNeoExpense??false ;

        public bool IsCalendarActivated
        {

            get => isCalendarActivated;
            set
            {
                if (isCalendarActivated == value)
                   return;
                isCalendarActivated = value;
                OnPropertyChanged (nameof (IsCalendarActivated));
            }
        }

        public CalendarSyncViewModel CalendarVM
        {
            get { return calendarVM; }
            set
            {
                if (Equals(calendarVM, value))
                    return;
                calendarVM = value;
                OnPropertyChanged(nameof(CalendarVM));
            }
        }

        public SettingsViewModel(
            IBrandingService brandingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService,
            IDialogService dialogService,
            IStatisticsService statisticsService,
            IBiometricsService biometricsService,
            IPageLocator pageLocator)
            : base(
                brandingService,
                navigationService,
                settingsService,
                restClientService,
                dialogService,
                statisticsService)
        {
            this.biometrics = biometricsService;

            // CalendarVM is created once here, and this page's OnAppearing forwards to it.
            if(CalendarVM==null)
                CalendarVM = pageLocator.CreateViewModel<CalendarSyncViewModel>();

            ViewTitle = Resource.Menu_Settings_Option;
            ShowModalBack = true;

            SetupBiometricProperties();

            BackCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                });
            });
        }

        private void SetupBiometricProperties()
        {
            // SSO users never get the biometric option: the capability flag is forced to false and
            // written back to Settings.
            Settings.HasBiometricsCapability = !Settings.UsesSSO && Settings.HasBiometricsCapability;
            IsBiometricsEnabled = Settings.IsBiometricsEnabled;
            SetBiometricOptionLabel();

            // Dispose removes this handler.
            Settings.PropertyChanged += this.Settings_PropertyChanged;
            ToggleBiometricsCommand = new Command(async () => await ToggleBiometrics());
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only two Settings properties matter here: IsBiometricsEnabled updates the switch,
            // and AvailableBiometricType refreshes the label. Changes to any other property return
            // without doing anything.
            switch (e.PropertyName)
            {
                case nameof(Settings.IsBiometricsEnabled):
                    IsBiometricsEnabled = Settings.IsBiometricsEnabled;
                    return;
                case nameof(Settings.AvailableBiometricType):
                    break;
                default:
                    return;
            }

            SetBiometricOptionLabel();
        }

        private void SetBiometricOptionLabel()
        {
            // Any type outside these three cases leaves the label unchanged.
            switch (Settings.AvailableBiometricType)
            {
                case AvailableBiometricTypes.TouchId:
                    BiometricsOptionLabel = Resource.SettingsView_TouchID_Option;
                    break;
                case AvailableBiometricTypes.FaceId:
                    BiometricsOptionLabel = Resource.SettingsView_FaceID_Option;
                    break;
                case AvailableBiometricTypes.None:
                    BiometricsOptionLabel = string.Empty;
                    break;
            }
        }

        private void OpenPinVerification()
        {
            App.Logger.Debug("SettingsViewModel.OpenPinVerification", string.Empty);

            // Read once before the push, so the title and the hint use the same formatted type
            // name.
            var availableBiometricType = Settings.AvailableBiometricTypeFormated;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Only a success callback is passed, so closing the PIN page through back leaves
                // the stored setting as it was. The callback flips the stored value as it stands
                // when the callback runs.
                await Navigation.PushModalAsync(typeof(PinVerificationViewModel), null, new PinVerificationViewModelArg(
                    viewTitle: string.Format(Resource.Title_ActivatePinView, availableBiometricType),
                    hint: string.Format(Resource.ActivatePinView_Hint_Label, availableBiometricType),
                    success: () => Settings.EnableBiometrics(!Settings.IsBiometricsEnabled)));
            });
        }

        private async Task ToggleBiometrics()
        {
            // Flipped first so the switch moves at once; every path except successful
            // authentication flips it back.
            IsBiometricsEnabled = !IsBiometricsEnabled;

            Settings.Analytics.LogEvent("biometrics MenuOption Switched");

            // After the biometric attempt limit is reached, the PIN page is used instead of
            // another prompt. The switch is reverted after a short delay, and only the PIN page's
            // success callback changes the stored setting.
            if (Settings.MaxBiometricAttemptsReached)
            {
                OpenPinVerification();
                await Task.Delay(100);
                // revert after pin view remove
                IsBiometricsEnabled = !IsBiometricsEnabled;
                return;
            }

            var result = await this.biometrics.AuthenticateAsync(Resource.Biometric_Authentication_Hint);

            if (result.Authenticated)
            {
                // On success the switch keeps its new state, and the stored setting is flipped to
                // match it.
                Settings.EnableBiometrics(!Settings.IsBiometricsEnabled);
                return;
            }

            // TooManyAttempts also calls SetMaxBionetricAttemptsCallback before opening the PIN
            // page. FallbackRequested only opens it, and any other status just falls through to
            // the revert below.
            switch (result.Status)
            {
                case FingerprintAuthenticationResultStatus.FallbackRequested:
                    OpenPinVerification();
                    break;
                case FingerprintAuthenticationResultStatus.TooManyAttempts:
                    Settings.SetMaxBionetricAttemptsCallback();
                    OpenPinVerification();
                    break;
            }

            // revert if not authenticated
            IsBiometricsEnabled = !IsBiometricsEnabled;
            return;

        }

        public override bool OnBackButtonPressed(Action callback)
        {
            BackCommand.Execute(null);
            return true;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Passes the appearance on to the embedded calendar view model.
            CalendarVM.OnAppearing();
        }
        
        public override void Dispose()
        {
            // Unsubscribing before base disposal leaves Settings holding no reference to this
            // handler.
            Settings.PropertyChanged -= this.Settings_PropertyChanged;
            base.Dispose();
        }
    }
}
