/*
 * Authenticates a returning user with a six-digit PIN, which is either typed or supplied by the
 * biometrics view model. As soon as Pin reaches six characters, a PropertyChanged handler runs
 * LoginCommand, which calls Login. Login runs Validate, which compares a SHA-256 hash of the PIN
 * wrapped in fixed strings with Settings.PinHash, counts failures in Settings.WrongPasswordTries
 * and sends an app reset at four. A valid PIN is saved, then the expiration checks may reset
 * instead, biometrics may be enabled, the app version is checked, services start and a message
 * asks for the main page.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views;
using Xamarin.Forms;
using Extensions = GARTEDOR.Mobile.Core.Extensions;

namespace GARTEDOR.Mobile.ViewModels
{
    public class LoginViewModel : ViewModel
    {
        #region LoginViewModel Privates

        /// <summary>
        /// Sets how many wrong PIN attempts are allowed before a reset. Dividing it by four also
        /// gives the per-failure increment of 1.
        /// </summary>
        private const int retriesAllowed = 4;
        /// <summary>
        /// Sets the exact PIN length. CanLogin and the auto-login handler both require it, and
        /// Validate rejects anything shorter.
        /// </summary>
        private const int acceptedPinLength = 6;
        private bool enableBiometricLogin = false;
        private IEncryptionService encryption;
        private string pin = string.Empty;
        private BiometricsViewModel _biometricsVM;
        private ICommand _forgotPinCommand;
        private ICommand _loginCommand;
        private IAppVersionService appVersions;
        private INotificationsTokenHandler notificationsTokenHandler;

        #endregion LoginViewModel Privates

        #region Props

        public BiometricsViewModel BiometricsVM
        {
            get => _biometricsVM;
            set
            {
                if (Equals(_biometricsVM, value)) return;
                _biometricsVM = value;
                OnPropertyChanged(nameof(this.BiometricsVM));
            }
        }

        public String Pin
        {
            get => pin;
            set
            {
                if (string.Equals(pin, value, StringComparison.Ordinal))
                    return;
                pin = value;
                // Also raises change notices for the two derived properties, since both read
                // Pin.Length.
                OnPropertyChanged("CanLogin");
                OnPropertyChanged(nameof(PinStarted));
                OnPropertyChanged(nameof(Pin));
            }
        }

        public ICommand ForgotPinCommand
        {
            get => _forgotPinCommand;
            private set
            {
                if (Equals(_forgotPinCommand, value)) return;
                _forgotPinCommand = value;
                OnPropertyChanged(nameof(ForgotPinCommand));
            }
        }

        public ICommand LoginCommand
        {
            get => _loginCommand;
            private set
            {
                if (Equals(_loginCommand, value)) return;
                _loginCommand = value;
                // DefaultCommand returns LoginCommand, so its change is announced too.
                OnPropertyChanged(nameof(DefaultCommand));
                OnPropertyChanged(nameof(LoginCommand));
            }
        }

        public bool CanLogin => Pin.Length == acceptedPinLength;

        public override ICommand DefaultCommand => LoginCommand;

        private bool wrongPinEntered;
        public bool WrongPinEntered
        {
            get => wrongPinEntered;
            set
            {
                if (wrongPinEntered == value)
                    return;
                wrongPinEntered = value;
                OnPropertyChanged(nameof(WrongPinEntered));
            }
        }

        private string _remainingAttemptMessage;
        public string RemainingAttemptMessage
        {
            get => _remainingAttemptMessage;
            set
            {
                if (string.Equals(_remainingAttemptMessage, value, StringComparison.Ordinal))
                    return;
                _remainingAttemptMessage = value;
                OnPropertyChanged(nameof(RemainingAttemptMessage));
            }
        }

        private bool correctPin;
        public bool CorrectPinEntered
        {
            get => correctPin;
            set
            {
                if (correctPin == value)
                    return;
                correctPin = value;
                OnPropertyChanged(nameof(CorrectPinEntered));
            }
        }

        public bool PinStarted => Pin.Length > 0;

        #endregion Props

        #region Ctor

        public LoginViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService,
            IStatisticsService statisticsService, IEncryptionService encryptionService,
            BiometricsViewModel biometricsViewModel,
            IAppVersionService appVersionService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService,
                statisticsService)
       {
            // Resolved from the Autofac container directly rather than passed to the constructor.
            notificationsTokenHandler = App.Container.Resolve<INotificationsTokenHandler>();

            encryption = encryptionService;
            BiometricsVM = biometricsViewModel;

            // Set up OnLoginSucces before calling command
            BiometricsVM.OnLoginSucces = pin => { Device.BeginInvokeOnMainThread(() => { Pin = pin; }); };
            appVersions = appVersionService;
            // Shows the attempts left from the persisted counter, e.g. 4 - 1 = 3 after one earlier
            // wrong PIN.
            RemainingAttemptMessage = string.Format("{0} {1}", retriesAllowed - Settings.WrongPasswordTries,
                Resource.LoginView_RemainingAttempts);
           
            LoginCommand = new Command(async () => 
            {
                // Ignores execution unless the PIN is exactly six characters long.
                if (!CanLogin)
                    return;

                await Login();
            });

            ForgotPinCommand = new Command(async () =>
            {
                // Vibrates, then only on a Yes answer marks the view model busy and asks the app
                // to reset via MSG_APP_PERFORM_RESET.
                Extensions.VibrateFor(250);
                if (await Dialogs.ConfirmAsync(Resource.Message_ForgotPin_Confirmation, Resource.Alert_Warning_Label,
                    Resource.Label_Yes, Resource.Label_No))
                {
                    IsBusy = true;
                    MessagingCenter.Send(this, "MSG_APP_PERFORM_RESET");
                };
            });

            // Auto-submits: any change that leaves Pin at six characters runs LoginCommand,
            // including a PIN set by the biometrics callback. Validate clears Pin after a wrong
            // entry, which fires this handler again but with length 0, so it does not loop.
            PropertyChanged += (s, e) => {
                if (e.PropertyName == nameof(Pin) && Pin.Length == acceptedPinLength)
                {
                    LoginCommand.Execute(null);
                }
            };
  
        }
        #endregion Ctor

        #region Overridden Methods

        protected override void OnStart()
        {
        base.OnStart();
            IsBusy = false;
            // Starts the biometrics flow each time OnStart runs. A success comes back through the
            // OnLoginSucces callback set in the constructor.
            BiometricsVM?.StartCommand?.Execute(null);
        }

        #endregion

        #region LoginViewModel Methods

        private async Task Login()
        {
            App.Logger.Debug("LoginViewModel.Login", "");

            // IsBusy is cleared again on failed validation, on an error, and when the store is
            // opened for an update.
            IsBusy = true;

            if (!Validate())
            {
                IsBusy = false;
                return;
            }

            try
            {
                // Stores the verified PIN and the activation token read back from Settings, and
                // marks the user authenticated.
                Settings.Pin = this.Pin;
                Settings.ActivationToken = Settings.GetActivationToken();
                Settings.IsAuthenticated = true;
                if(enableBiometricLogin) Settings.EnableBiometrics(enableBiometricLogin);

                // An expired authentication factor forces a reset without asking. A pending
                // expiration only asks: reactivate resets, while skip continues the login.
                if (Settings.UserSettings.IsAuthenticationFactorExpired)
                {
                    MessagingCenter.Send<LoginViewModel>(this, "MSG_APP_PERFORM_RESET");
                    return;
                }

                if (Settings.UserSettings.ShowExpirationWarning)
                {
                    var decisionToContinue = await Dialogs.ConfirmAsync(Settings.UserSettings.ExpirationMessage, GARTEDOR.Mobile.Resources.Resource.Activation_Expiration_Title, Resource.Activation_Expiration_Reactivate_Label, Resource.Activation_Expiration_Skip_Label);
                    if (decisionToContinue)
                    {
                        MessagingCenter.Send<LoginViewModel>(this, "MSG_APP_PERFORM_RESET");
                        return;
                    }
                }

                if (BiometricsVM.EnableBiometricsInApp)
                {
                    Settings.EnableBiometrics(true);
                }

                await CheckAppVersionAndPrepareAppForHome();
            }
            catch (Exception e)
            {
                // Any failure in the steps above is logged, shown as a generic server error and
                // releases IsBusy.
                App.LogNativeError("LoginViewModel.Login", e);

                await Dialogs.AlertAsync(Resource.MessageBox_Generic_Server_Error_Message, null, "OK");
                IsBusy = false;
            }
        }
        /// <summary>
        /// Offers an app store update only when the client is online and IsLatest returns false.
        /// Accepting opens the store and ends the login there. Declining, being offline or any
        /// exception falls through to PrepareAppForHome.
        /// </summary>
        private async Task CheckAppVersionAndPrepareAppForHome()
        {
            try
            {
                if (Client.IsConnected)
                {
                    var isLatest = await appVersions.IsLatest();
                    if (!isLatest && await Dialogs.ConfirmAsync(Resource.Version_Popup_Message,
                        Resource.Version_Popup_Title,
                        Resource.Version_Popup_Update, Resource.Version_Popup_Remind))
                    {
                        await appVersions.OpenStore();
                        IsBusy = false;
                        return;
                    }
                }
            }
            catch (Exception)
            {
                //ignore, we wanna allow user in app anyway, this was a preventive check
            }

            await PrepareAppForHome();
        }
        private async Task PrepareAppForHome()
        {
            Settings.IsAuthenticated = true;

            // Runs App.StartServices as a separate task and waits for it, so the main page message
            // is sent only after it returns.
            await Task.Factory.StartNew(() =>
            {
                App.StartServices();
            });

            //Avoid repeated call on every login
            if (string.IsNullOrEmpty(Settings.FirebaseToken))
            {
                //Send push notification service token
                notificationsTokenHandler.HandleNotificationToken();
            }

            // The main page itself is shown by subscribers to this message, not here.
            MessagingCenter.Send<LoginViewModel>(this, "MSG_APP_NEEDS_MAIN_PAGE");
        }

        /// <summary>
        /// Returns false without counting an attempt for an empty or short PIN. A wrong PIN adds 4
        /// / 4 = 1 to the persisted counter and alerts. At exactly four failures it shows the
        /// deactivation alert and sends the reset message. It then flags WrongPinEntered, updates
        /// the remaining-attempts text and clears Pin. A match resets the counter and flags
        /// CorrectPinEntered.
        /// </summary>
        bool Validate()
        {
            ResetHelpers();

            if (string.IsNullOrEmpty(Pin) || Pin.Length < acceptedPinLength)
                return false;

            // Check if the provided hash is correct
            if (!encryption.GetSHA256Hash("gartedor" + Pin + "neo", true)
                .Equals(Settings.PinHash))
            {
                Settings.WrongPasswordTries += (int)retriesAllowed / 4;
                Extensions.VibrateFor(250);

                // Uses equality, so the reset fires on the attempt that brings the counter to
                // exactly four.
                if (Settings.WrongPasswordTries == retriesAllowed)
                {
                    Dialogs.Alert(GARTEDOR.Mobile.Resources.Resource.Message_AccountDeactivate);
                    MessagingCenter.Send<LoginViewModel>(this, "MSG_APP_PERFORM_RESET");
                }
                else
                {
                    Dialogs.Alert(GARTEDOR.Mobile.Resources.Resource.Message_PinIncorrect);
                }

                WrongPinEntered = true;
                // E.g. after the second failure this reads 4 - 2 = 2, followed by the resource
                // text.
                RemainingAttemptMessage = $"{retriesAllowed - Settings.WrongPasswordTries} {GARTEDOR.Mobile.Resources.Resource.LoginView_RemainingAttempts}";
                Pin = string.Empty;
                return false;
            }
            Settings.WrongPasswordTries = 0;
            CorrectPinEntered = true;
            return true;
        }
        /// <summary>
        /// Clears both result flags at the start of every validation, so the view sees a fresh
        /// state for each attempt.
        /// </summary>
        private void ResetHelpers()
        {
            WrongPinEntered = false;
            CorrectPinEntered = false;
        }

        #endregion LoginViewModel Methods
    }
}
