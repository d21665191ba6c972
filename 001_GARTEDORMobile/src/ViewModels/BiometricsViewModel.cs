/*
 * Runs biometric login for a login screen. StartCommand records in Settings whether the device
 * offers face or fingerprint recognition, and it fires BiometricLoginCommand only when biometrics
 * are enabled in Settings. That command works through several checks on a background task: the
 * lockout flag, hardware capability, and availability or enrolment. Depending on the result it
 * offers to open system settings, asks whether to enable biometrics for later logins, or moves to
 * the main thread to show the prompt. A successful prompt passes the PIN stored in the keychain to
 * the OnLoginSucces callback. On iOS, ShowDarkOverlayForBiometrics is raised for the duration of
 * the prompt.
 */
using Plugin.Fingerprint.Abstractions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using CoreExtensions = GARTEDOR.Mobile.Core.Extensions;
using DialogExtensions = GARTEDOR.Mobile.Dialogs.Extensions;

namespace GARTEDOR.Mobile.ViewModels
{
    public class BiometricsViewModel : ViewModel
    {
        #region Properties

        /// <summary>
        /// Answers the capability and availability queries and shows the authentication prompt.
        /// </summary>
        private IBiometricsService biometrics;

        private bool _hasBiometricsCapability;
        public bool HasBiometricsCapability
        {
            get => _hasBiometricsCapability;
            set
            {
                if (_hasBiometricsCapability == value) return;

                _hasBiometricsCapability = value;
                OnPropertyChanged(nameof(HasBiometricsCapability));
            }
        }

        private ICommand _startCommand;
        public ICommand StartCommand
        {
            get => _startCommand;
            set
            {
                if (Equals(_startCommand, value)) return;

                _startCommand = value;
                OnPropertyChanged(nameof(StartCommand));
            }
        }

        private ICommand _biometricLoginCommand;
        public ICommand BiometricLoginCommand
        {
            get => _biometricLoginCommand;
            set
            {
                if (Equals(_biometricLoginCommand, value)) return;

                _biometricLoginCommand = value;
                OnPropertyChanged(nameof(BiometricLoginCommand));
            }
        }

        /// <summary>
        /// Receives the keychain PIN after a successful prompt. It is invoked without a null check,
        /// so it must be assigned before an attempt can succeed.
        /// </summary>
        private Action<string> _onLoginSucces;
        public Action<string> OnLoginSucces
        {
            get => _onLoginSucces;
            set
            {
                if (Equals(_onLoginSucces, value)) return;
                _onLoginSucces = value;
                OnPropertyChanged(nameof(OnLoginSucces));
            }
        }

        private bool _showDarkOverlayForBiometrics;
        public bool ShowDarkOverlayForBiometrics
        {
            get => _showDarkOverlayForBiometrics;
            set
            {
                if (_showDarkOverlayForBiometrics == value) return;

                _showDarkOverlayForBiometrics = value;
                OnPropertyChanged(nameof(ShowDarkOverlayForBiometrics));
            }
        }

        /// <summary>
        /// Plain field with no change notification. It holds the user's answer from
        /// HandleFutureLogin, and once true, later attempts skip the confirmation dialog.
        /// </summary>
        public bool EnableBiometricsInApp;


        private string _biometricIconSource;
        public string BiometricIconSource
        {
            get => _biometricIconSource;
            set
            {
                if (string.Equals(_biometricIconSource, value, StringComparison.Ordinal)) return;

                _biometricIconSource = value;
                OnPropertyChanged(nameof(BiometricIconSource));
            }
        }

        private string _availableBiometricTypeFormated;

        public string AvailableBiometricTypeFormated
        {
            get => _availableBiometricTypeFormated; 
            set
            {
                if (string.Equals(_availableBiometricTypeFormated, value, StringComparison.Ordinal)) return;

                _availableBiometricTypeFormated = value;
                OnPropertyChanged(nameof(AvailableBiometricTypeFormated));
            }
        }
        #endregion

        public BiometricsViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, 
            IDialogService dialogService, IStatisticsService statisticsService,
            IEncryptionService encryptionService, IBiometricsService biometricsService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            biometrics = biometricsService;

            // Neither command awaits its task, so Execute returns before the biometric checks
            // finish.
            StartCommand = new Command(() => Start());
            BiometricLoginCommand = new Command(() => AttemptBiometricAuthentication());

            // Settings are prepared at construction, before either command can run.
            Settings.SetupBiometricOptions();
        }

        private Task Start()
        {
            return Task.Run(async () => {
                var type = await biometrics.GetAuthenticationTypeAsync();
                // Any type other than Face, including None, is recorded as Fingerprint.
                Settings.AvailableBiometricType = type == AuthenticationType.Face ? AvailableBiometricTypes.FaceId : AvailableBiometricTypes.Fingerprint;

                if (Settings.IsBiometricsEnabled == false) return;

                // Goes through the command property rather than the method, so a replaced command
                // is the one that runs. Nothing happens if the property is null.
                BiometricLoginCommand?.Execute(null);
            });
        }
        
        private Task AttemptBiometricAuthentication()
        {
            return Task.Run(async () => {
                // Checked before any work, so a busy view model ignores the attempt silently.
                if (IsBusy) return;

                //max atempts reached
                if(Settings.MaxBiometricAttemptsReached)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DialogExtensions.ShowBannerToast(Resource.Biometric_MaxAttemptReached_Message, TimeSpan.FromSeconds(1), ToastTypes.Error);
                    });
                    return;
                }

                var type = await biometrics.GetAuthenticationTypeAsync();
                // Also updates the bindable flag, so the view learns about capability on each
                // attempt.
                HasBiometricsCapability = type != AuthenticationType.None;

                //biometric not supported
                if (!HasBiometricsCapability) return;

                bool isBiometricAvailable = await biometrics.IsAvailableAsync();
                //not configured
                bool isBiometricNotConfigured = await biometrics.GetAvailabilityAsync() == FingerprintAvailability.NoFace;

                if (!isBiometricAvailable || isBiometricNotConfigured)
                {
                    // True means the user chose the open-settings button. The settings UI is then
                    // opened on the main thread.
                    var wantsToOpenSettings = await this.Dialogs.ConfirmAsync(Resource.NoPermission_Biometric_Message,
                            Resource.Oops_Label, Resource.OpenSettings_Label, Resource.Message_Cancel);

                    if (wantsToOpenSettings)
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            AppInfo.ShowSettingsUI();
                        });
                    return;
                }

                // Reached only when the command is executed directly, because Start returns early
                // when biometrics are disabled. In that case the user is asked about enabling
                // biometrics for later instead of being prompted now.
                if (Settings.IsBiometricsEnabled == false)
                {
                    await HandleFutureLogin();
                    return;
                }


                // The prompt and the property changes around it run on the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ContinueBiometricAttempt();
                });
            }); 
        }

        private async Task ContinueBiometricAttempt()
        {
            // On iOS the overlay is switched on before the prompt; on other platforms it keeps its
            // current value.
            ShowDarkOverlayForBiometrics = ShowDarkOverlayForBiometrics || Device.RuntimePlatform == Device.iOS;

            var res = await biometrics.AuthenticateAsync(Resource.Biometric_Authentication_Hint);
            if (res.Authenticated)
            {
                // Passes the keychain PIN with every occurrence of the literals "gartedor" and
                // "neo" removed. A null keychain value is passed on as null.
                OnLoginSucces(Settings.GetPinFromKeyChain()?.Replace("gartedor", string.Empty).Replace("neo", string.Empty));
            }
            else if(Device.RuntimePlatform == Device.iOS && res.Status == FingerprintAuthenticationResultStatus.NotAvailable)
            {
                await this.Dialogs.AlertAsync(Resource.NoPermission_Biometric_Message, Resource.Oops_Label, Resource.Ok_Label);
            }
            else if(res.Status == FingerprintAuthenticationResultStatus.TooManyAttempts)
            {
                // Records the lockout so later attempts stop at the max-attempts check.
                Settings.SetMaxBionetricAttemptsCallback();
            }
            // Undoes the iOS change: on iOS the overlay goes false→true→false around the prompt,
            // while on Android a value that was already true stays true.
            ShowDarkOverlayForBiometrics = ShowDarkOverlayForBiometrics && Device.RuntimePlatform != Device.iOS;
        }

        private async Task HandleFutureLogin()
        {
            // The user already accepted during this view model's lifetime, so only the
            // confirmation is repeated.
            if (EnableBiometricsInApp)
            {
                ShowBiometricAcceptedMessage();
                return;
            }

            var biometricType = Settings.AvailableBiometricTypeFormated;
            // The formatted biometric type name fills both the message and the title. The answer
            // is stored even when it is false.
            EnableBiometricsInApp = await this.Dialogs.ConfirmAsync(string.Format(Resource.LoginView_BiometricSuggestion_Message, biometricType), 
                                                                                                string.Format(Resource.Title_ActivatePinView, biometricType), 
                                                                                                    Resource.LoginView_BiometricSuggestion_Accept_Message, Resource.Message_Cancel);

            if (EnableBiometricsInApp)
            {
                ShowBiometricAcceptedMessage();
            }
        }

        private void ShowBiometricAcceptedMessage()
        {
            // The vibration and the alert both run on the main thread, since callers reach here
            // from background tasks.
            Device.BeginInvokeOnMainThread(() =>
            {
                CoreExtensions.VibrateFor(250);
                this.Dialogs.Alert(Resource.LoginView_BiometricSuggestion_Confirmation_Message);
            });
        }
    }
}
