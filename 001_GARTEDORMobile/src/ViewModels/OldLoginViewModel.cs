/*
 * Runs a password login that does not open the app even when the password is right. Instead it
 * shows an account-locked alert whose button pushes PinSetupViewModel as a modal. Validate
 * compares a SHA-256 hash of the password with Settings.PasswordHash and tracks failures in
 * Settings.WrongPasswordTries. A correct password resets the counter and is saved to
 * Settings.Password before the alert appears.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views;
using Xamarin.Forms;
using Extensions = GARTEDOR.Mobile.Core.Extensions;

namespace GARTEDOR.Mobile.ViewModels
{
    public class OldLoginViewModel : ViewModel
    {
        #region Props

        private Services.IEncryptionService encryption;

        private Services.IDeviceInfo deviceInfo;

        private ICommand loginCommand;

        private string password;

        public Services.IEncryptionService Encryption
        {
            get => encryption;
            set
            {
                if (Equals(encryption, value)) return;
                encryption = value;
                OnPropertyChanged(nameof(Encryption));
            }
        }

        public Services.IDeviceInfo DeviceInfo
        {
            get => deviceInfo; set
            {
                if (Equals(deviceInfo, value)) return;
                deviceInfo = value;
                OnPropertyChanged(nameof(DeviceInfo));
            }
        }

        public ICommand LoginCommand
        {
            get => loginCommand;
            set
            {
                if (Equals(loginCommand, value)) return;
                loginCommand = value;
                OnPropertyChanged(nameof(LoginCommand));
            }
        }

        public string Password
        {
            get => password;
            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal))
                    return;

                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        #endregion Props

        #region Ctor

        public OldLoginViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService,
            IStatisticsService statisticsService, Services.IEncryptionService encryptionService, Services.IDeviceInfo deviceInfoService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService,
                statisticsService)
        {
            Encryption = encryptionService;

            DeviceInfo = deviceInfoService;
            // IsBusy is set here, and Login clears it only when validation fails, so the
            // successful path leaves it set while the alert shows.
            LoginCommand = new Command(async () =>
            {
                IsBusy = true;
                await Login();
            });

        }

        #endregion

        #region Methods

        private async Task Login()
        {
            App.Logger.Debug("LoginViewModel.Login", "");

            if (!Validate())
            {
                IsBusy = false;
                return;
            }

            // Reached only with a valid password. The alert's button callback starts the PIN setup
            // flow.
            Dialogs.Alert(GARTEDOR.Mobile.Resources.Resource.Message_AccountLocked_Pending_PinUpgrade,
                GARTEDOR.Mobile.Resources.Resource.Header_Message_AccountLocked_Pending_PinUpgrade,
                GARTEDOR.Mobile.Resources.Resource.Button_ResetPinNumber,
                async () => { await StartSetupPIN(); });
        }

        /// <summary>
        /// Posts the modal push to the main thread without waiting, so this task completes before
        /// the push finishes.
        /// </summary>
        private async Task StartSetupPIN()
        {
            App.Logger.Debug("LoginViewModel.ResetPassword", "");

            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushModalAsync(typeof(PinSetupViewModel));
            });
        }

        /// <summary>
        /// An empty password returns false without counting a try.
        /// </summary>
        bool Validate()
        {
            if (string.IsNullOrEmpty(Password))
                return false;

            // Check if the provided hash is correct
            if (!Encryption.GetSHA256Hash(Password, true).Equals(Settings.PasswordHash))
            {
                // The counter grows only while it is 2 or less. With a fresh counter, the first
                // three wrong passwords raise it to 3, and the fourth, seeing 3 > 2, deactivates
                // and sends the reset message without incrementing.
                if (Settings.WrongPasswordTries > 2)
                {
                    Extensions.VibrateFor(250);
                    Dialogs.Alert(GARTEDOR.Mobile.Resources.Resource.Message_AccountDeactivate);
                    MessagingCenter.Send<OldLoginViewModel>(this, "MSG_APP_PERFORM_RESET");
                }
                else
                {
                    Settings.WrongPasswordTries++;
                    Extensions.VibrateFor(250);
                    Dialogs.Alert(GARTEDOR.Mobile.Resources.Resource.Message_PasswordIncorrect);
                }

                // Clears the field after every wrong attempt, so the next attempt starts empty.
                Password = null;
                return false;
            }

            // Success resets the shared failure counter and keeps the plain password in Settings.
            Settings.WrongPasswordTries = 0;
            Settings.Password = Password;
            return true;

        }
        #endregion Methods
    }
}
