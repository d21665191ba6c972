/*
 * Runs single sign-on activation. The launch command checks connectivity and app configuration,
 * subscribes for the returning token message, builds the sign-on URL with a PKCE challenge and
 * opens it in the browser. When the token arrives under "MSG_APP_SET_SSOTOKEN", a one-shot handler
 * either offers a retry or stores the token and calls Activate. Activate trades the token and the
 * stored PKCE verifier for an activation token, and AuthenticateApp saves it, logs in and, on
 * success, requests the startup sync. Failures land in ErrorMessage and an error banner toast.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class SsoViewModel : ViewModel
    {
        /// <summary>
        /// A null browser service makes the launch command finish without opening anything.
        /// </summary>
        readonly IBrowserService BrowserService;

        bool _isActivated;

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                if (_isActivated == value) return;
                _isActivated = value;
                OnPropertyChanged();
            }
        }

        string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (String.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        bool _isActivationRunning;

        public bool IsActivationRunning
        {
            get { return _isActivationRunning; }
            set
            {
                if (_isActivationRunning == value) return;
                _isActivationRunning = value;
                OnPropertyChanged();
            }
        }


        TokenModel _activationToken;

        public TokenModel ActivationToken
        {
            get { return _activationToken; }
            set
            {
                if (Equals(_activationToken, value)) return;
                _activationToken = value;
                OnPropertyChanged();
            }
        }

        private ICommand _launchSSOCommand;

        public ICommand LaunchSSOCommand
        {
            get => _launchSSOCommand;
            set
            {
                if (Equals(_launchSSOCommand, value)) return;
                _launchSSOCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Resolved from the app container in the constructor rather than injected; used only after
        /// a successful login when no Firebase token is stored.
        /// </summary>
        readonly INotificationsTokenHandler notificationsTokenHandler;

        public SsoViewModel(IBrandingService brandingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService,
            IDialogService dialogService,
            IStatisticsService statisticsService,
            IBrowserService browserService) : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            BrowserService = browserService;

            notificationsTokenHandler = App.Container.Resolve<INotificationsTokenHandler>();

            // Checks run in order: connectivity, then app configuration, then the token
            // subscription, then URL building; each failure alerts and stops before the browser
            // opens.
            LaunchSSOCommand = new Command(() =>
            {
                //Client connected?
                if (!Client.IsConnected)
                {
                    GARTEDOR.Mobile.Core.Extensions.VibrateFor(250);
                    Dialogs.Alert(GARTEDOR.Mobile.Resources.Resource.MessageBox_Internet_Connection_Needed_Message);
                    return;
                }

                if (!App.IsAppConfigValid)
                {
                    GARTEDOR.Mobile.Core.Extensions.VibrateFor(250);
                    Dialogs.AlertAsync(GARTEDOR.Mobile.Resources.Resource.SSO_Invalid_EMM_Configuration_ErrorMesage,
                        Resource.MessageBox_Error_Title, "OK");
                    return;
                }
                // Subscribed before the browser is launched so the token message posted when
                // sign-on returns has a handler.
                EnsureSingleTokenSubscription();

                // Rejects a sign-on URL that does not parse as absolute once the optional
                // parameters are appended, showing the same configuration error as above.
                if (!Uri.TryCreate(BuildSSOUrl(), UriKind.Absolute, out Uri SSOUrl))
                {
                    Dialogs.AlertAsync(GARTEDOR.Mobile.Resources.Resource.SSO_Invalid_EMM_Configuration_ErrorMesage,
                        Resource.MessageBox_Error_Title, "OK");
                    return;
                }

                BrowserService?.LaunchSSOBrowser(SSOUrl);
            });
        }

        /// <summary>
        /// Appends the optional nameId and advisedIdp values and a relayState carrying the PKCE
        /// code challenge. Parameters are joined with '&amp;', so they extend a query string
        /// already present in App.AppConfigSSOUrl. A new verifier is created on every call and kept
        /// in App.PKCEVerifier, replacing any earlier one; Activate later sends it as CodeVerifier
        /// so the server can match it to this challenge.
        /// </summary>
        private string BuildSSOUrl()
        {
            var SSOUrl = App.AppConfigSSOUrl;
            if (!string.IsNullOrEmpty(App.AppConfigOptionalNameId))
                SSOUrl += "&nameId=" + App.AppConfigOptionalNameId;
            if (!string.IsNullOrEmpty(App.AppConfigOptionalAdvisedIDP))
                SSOUrl += "&advisedIdp=" + App.AppConfigOptionalAdvisedIDP;
            //PKCE protocol
            App.PKCEVerifier = PKCEHelper.CreateCodeVerifier();
            var code = PKCEHelper.CreateCodeChallenge(App.PKCEVerifier);
            SSOUrl += $"&relayState=handler.activateMobile.{code}";
            return SSOUrl;
        }

        /// <summary>
        /// Removes any previous subscription first so repeated launches never leave two handlers on
        /// the token message.
        /// </summary>
        void EnsureSingleTokenSubscription()
        {
            EndTokenSetSubscription();
            MessagingCenter.Subscribe<SSOTokenArg>(this, "MSG_APP_SET_SSOTOKEN", async (SSOTokenArg args) =>
            {
                // The handler unsubscribes itself on its first message, so each launch handles one
                // token message; a retry subscribes again through LaunchSSOCommand.
                EndTokenSetSubscription();
                // A missing argument, any sign-on error text or an empty token all count as
                // failure; a true result from the confirm dialog restarts the whole launch.
                if (args == null || !string.IsNullOrEmpty(args?.SSOErrorMessage) || string.IsNullOrEmpty(args?.SSOToken))
                {
                    var result = await Dialogs.ConfirmAsync(GARTEDOR.Mobile.Resources.Resource.SSO_Generic_IDP_ErrorMesage,
                        Resource.MessageBox_Error_Title,
                        Resource.Button_Retry_Label, Resource.Ok_Label);
                    if (result)
                    {
                        LaunchSSOCommand.Execute(null);
                    }
                    return;
                }
                App.SSOToken = args.SSOToken;
                await Activate();
            });
        }

        /// <summary>
        /// Returns at once while an activation is already running. The work runs on a task from
        /// Task.Factory.StartNew, and the finally block clears IsActivationRunning and IsBusy on
        /// every path, including after AuthenticateApp has set IsBusy.
        /// </summary>
        async Task Activate()
        {
            if (IsActivationRunning)
                return;
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    IsActivationRunning = true;
                    IsBusy = true;
                    ErrorMessage = string.Empty;

                    //ClientID
                    var clientID = App.AppConfigSSOClientId;
                    App.Logger.Debug("SsoViewModel.Activate", $"{clientID}");
                    // A client ID from which no base URI can be derived stops activation before
                    // anything is sent.
                    if (Settings.BaseURIFromClientID(clientID) == null)
                    {
                        ErrorMessage = GARTEDOR.Mobile.Resources.Resource.SSO_Invalid_ClientId_ErrorMesage;
                        await GARTEDOR.Mobile.Dialogs.Extensions.ShowBannerToast(ErrorMessage, default, ToastTypes.Error);
                        return;
                    }

                    // Stored only after the client ID is validated, so a rejected ID never
                    // replaces the saved one.
                    Settings.ClientID = clientID;

                    //Activation model post payload
                    var deviceModel = string.Format("{0} {1}",
                        Settings.DeviceInfo.Manufacturer,
                        Settings.DeviceInfo.Model?.Substring(0, Math.Min(Settings.DeviceInfo.Model.Length, 10)) ??
                        Device.Idiom.ToString());

                    // Platform, OS and idiom separated by spaces; both this string and the model
                    // string are cut to 32 characters in the payload below.
                    var deviceOS = string.Format("{0} {1} {2}", Device.RuntimePlatform,
                        Settings.DeviceInfo.OperatingSystem, Device.Idiom.ToString());

                    //Calls the server to exchange access token for new user token
                    var activationModel = new ActivationModel()
                    {
                        ActivationCode = App.SSOToken,
                        DeviceModel = deviceModel.Length > 32 ? deviceModel.Substring(0, 32) : deviceModel,
                        DeviceOS = deviceOS.Length > 32 ? deviceOS.Substring(0, 32) : deviceOS,
                        DeviceType = Device.RuntimePlatform,
                        Duration = ActivationDurations.OneMonth,
                        CodeVerifier = App.PKCEVerifier
                    };

                    // Sends the sign-on token together with the PKCE verifier created in
                    // BuildSSOUrl and a one-month duration.
                    var tokenResponse = await Client.TokenAccessActivation(activationModel);
                    if (tokenResponse.Status == GARTEDORRestStatus.Ok)
                    {
                        IsActivated = true;
                        ActivationToken = tokenResponse.Data;

                        await AuthenticateApp();
                    }
                    else
                    {
                        IsActivated = false;
                        // The error text and toast are set on the main thread; NoConnection and
                        // Forbidden get their own messages, and every other status gets a generic
                        // server error.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            switch (tokenResponse.Status)
                            {
                                case GARTEDORRestStatus.NoConnection:
                                    ErrorMessage = GARTEDOR.Mobile.Resources.Resource.MessageBox_NeedInternet_Connection_Retry_Message;
                                    break;
                                case GARTEDORRestStatus.Forbidden:
                                    ErrorMessage = GARTEDOR.Mobile.Resources.Resource.SSO_Generic_TokenExchange_ErrorMesage;
                                    break;

                                default:
                                    ErrorMessage = GARTEDOR.Mobile.Resources.Resource.Message_ServerError;
                                    break;
                            }
                            GARTEDOR.Mobile.Core.Extensions.VibrateFor(250);
                            await GARTEDOR.Mobile.Dialogs.Extensions.ShowBannerToast(ErrorMessage, default, ToastTypes.Error);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and treated as not activated; this path shows no
                    // error message or toast.
                    App.LogNativeError("SsoViewModel.Activate", ex);
                    IsActivated = false;
                    return;
                }
                finally
                {
                    IsActivationRunning = false;
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// Persists the activation token, re-saves encrypted items, marks the settings
        /// authenticated and starts app services, all before the login call made on a background
        /// task.
        /// </summary>
        async Task AuthenticateApp()
        {
            IsBusy = true;
            Settings.Pin = "000000";
            Settings.SetActivationToken(ActivationToken);
            Settings.ResaveEncryptedItems();
            Settings.IsAuthenticated = true;
            Settings.ShowWelcomeMessage = true;
            App.StartServices();
            //Authenticate the user to prepare for the initial sync requests.
            await Task.Run(async () =>
            {
                var loginResult = await Client.Authenticate();
                // Set before the login result is checked, so a failed login leaves the state at
                // Activated; only success moves it on to Completed.
                Settings.ActivationState = ActivationState.Activated;
                Settings.UsesSSO = true;
                if (loginResult.Status == GARTEDORRestStatus.Ok)
                {
                    await Branding.UpdateBranding();

                    // Requests a notification token only when none is stored yet.
                    if (string.IsNullOrEmpty(Settings.FirebaseToken))
                        notificationsTokenHandler.HandleNotificationToken();

                    Settings.ActivationState = ActivationState.Completed;

                    // Signals the app to run its initial sync now that activation is complete.
                    MessagingCenter.Send(this, "MSG_APP_NEEDS_STARTUP_SYNC");
                }
                else
                {
                    // Forbidden maps to the account-deactivated message and every other failure to
                    // a server error; both undo the authenticated flag and clear IsBusy.
                    var forbidden = loginResult.Status == GARTEDORRestStatus.Forbidden;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ErrorMessage = forbidden ? GARTEDOR.Mobile.Resources.Resource.Message_AccountDeactivate : GARTEDOR.Mobile.Resources.Resource.Message_ServerError;

                        Settings.IsAuthenticated = false;
                        IsBusy = false;
                        GARTEDOR.Mobile.Core.Extensions.VibrateFor(500);
                        await GARTEDOR.Mobile.Dialogs.Extensions.ShowBannerToast(ErrorMessage, default, ToastTypes.Error);
                    });
                }
            });
        }

        /// <summary>
        /// Called both before subscribing and inside the handler, keeping at most one token
        /// subscription per view model.
        /// </summary>
        private void EndTokenSetSubscription()
        {
            MessagingCenter.Unsubscribe<SSOTokenArg>(this, "MSG_APP_SET_SSOTOKEN");
        }
    }
}
