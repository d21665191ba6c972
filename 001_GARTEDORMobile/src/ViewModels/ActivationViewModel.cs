/*
 * Drives device activation. The user types or scans an activation code and a client ID, and
 * Activate checks the form and the client ID. It then chooses the demo or production REST service
 * and sends a device description. On success it keeps the returned token and opens the PIN setup
 * page as a modal. On failure it shows an error toast and restarts the scanner so the user can try
 * again. The flags that bound views read are properties that raise change notifications, and
 * ActiveTab also notifies the two tab flags derived from it.
 */
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Extensions = GARTEDOR.Mobile.Dialogs.Extensions;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// Activation View-Model
    /// </summary>
    public class ActivationViewModel : ViewModel
    {
        private IDeviceInfo deviceInfo;

        /// <summary>
        /// DeviceInfo.
        /// </summary>
        public IDeviceInfo DeviceInfo
        {
            get => deviceInfo;
            set
            {
                // Assigning an equal value returns early, so bindings are not notified for no-op
                // sets; every setter below uses this pattern.
                if (Equals(deviceInfo, value))
                {
                    return;
                }

                deviceInfo = value;
                OnPropertyChanged();
            }
        }

        private ICommand goToTab1Command;

        /// <summary>
        /// GoToTab1.
        /// </summary>
        public ICommand GoToTab1Command
        {
            get => goToTab1Command;
            set
            {
                if (Equals(goToTab1Command, value))
                {
                    return;
                }

                goToTab1Command = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// IsTab1Active.
        /// </summary>
        public bool IsTab1Active => ActiveTab == 1;

        /// <summary>
        /// IsTab2Active.
        /// </summary>
        public bool IsTab2Active => ActiveTab == 2;

        private int activeTab;


        /// <summary>
        /// ActiveTab.
        /// </summary>
        public int ActiveTab
        {
            get => activeTab;
            set
            {
                if (activeTab == value)
                {
                    return;
                }

                activeTab = value;
                // IsTab1Active and IsTab2Active have no setters of their own because they are
                // computed from activeTab, so they are notified here; moving from 1 to 2 flips
                // both of them in one assignment.
                OnPropertyChanged(nameof(IsTab1Active));
                OnPropertyChanged(nameof(IsTab2Active));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Is the form filled to activate?
        /// </summary>
        public virtual bool IsFormFilled => !string.IsNullOrWhiteSpace(ActivationCode) && !string.IsNullOrWhiteSpace(ClientID);
        
        /// <summary>
        /// ActivationCode.
        /// </summary>
        public string ActivationCode
        {
            get => activationCode;

            set
            {
                // The comparison is ordinal and case-sensitive, so changing only the letter case
                // still counts as a change and notifies.
                if (string.Equals(activationCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                activationCode = value;
                // IsFormFilled reads this value, so it is notified too; the form counts as filled
                // only when both fields contain a non-whitespace character.
                OnPropertyChanged(nameof(IsFormFilled));
                OnPropertyChanged();
            }
        }

        private string activationCode;

        /// <summary>
        /// ClientID.
        /// </summary>
        public string ClientID
        {
            get => clientID;

            set
            {
                if (string.Equals(clientID, value, StringComparison.Ordinal))
                {
                    return;
                }

                clientID = value;
                OnPropertyChanged(nameof(IsFormFilled));
                OnPropertyChanged();
            }
        }

        private string clientID;

        private bool isActivationRunning;

        /// <summary>
        /// IsActivationRunning.
        /// </summary>
        public bool IsActivationRunning
        {
            get => isActivationRunning;
            set
            {
                if (isActivationRunning == value)
                {
                    return;
                }

                isActivationRunning = value;
                OnPropertyChanged();
            }
        }

        private bool isActivated;

        /// <summary>
        /// IsActivated.
        /// </summary>
        public bool IsActivated
        {
            get => isActivated;
            set
            {
                if (isActivated == value)
                {
                    return;
                }

                isActivated = value;
                OnPropertyChanged();
            }
        }

        private string errorMessage;

        /// <summary>
        /// ErrorMessage.
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                if (string.Equals(errorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                errorMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Flag that indecates that scanning is running
        /// </summary>
        private bool isScanning;
        public bool IsScanning
        {
            get => isScanning;
            set
            {
                if (isScanning == value)
                {
                    return;
                }

                isScanning = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Flag that indecates that analyzing of QRCode's is running
        /// </summary>
        private bool isAnalyzing;
        public bool IsAnalyzing
        {
            get => isAnalyzing;
            set
            {
                if (isAnalyzing == value)
                {
                    return;
                }

                isAnalyzing = value;
                OnPropertyChanged();
            }
        }

        private bool wrongPinEntered;
        /// <summary>
        /// Show Wrong message if user enter Wrong Pin
        /// </summary>
        public bool WrongPinEntered
        {
            get => wrongPinEntered;
            set
            {
                if (wrongPinEntered == value)
                {
                    return;
                }

                wrongPinEntered = value;
                OnPropertyChanged();
            }
        }

        private bool correctPinEntered;
        /// <summary>
        /// Show Correct message if user enter correct Pin
        /// </summary>
        public bool CorrectPinEntered
        {
            get => correctPinEntered;
            set
            {
                if (correctPinEntered == value)
                {
                    return;
                }

                correctPinEntered = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ActivationToken Model
        /// </summary>
        public TokenModel ActivationToken;

        #region Actions

        /// <summary>
        /// ActivationViewModel constructor
        /// </summary>
        /// <param name="brandingService">IBrandingService</param>
        /// <param name="navigationService">INavigationService</param>
        /// <param name="settingsService">ISettingsService</param>
        /// <param name="restClientService">RestClientService</param>
        /// <param name="dialogService">IDialogService</param>
        public ActivationViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService, IDeviceInfo deviceInfo) : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            

            // Starts on tab 1 with a modal back button; both the back command and the tab command
            // act through the navigation and tab state set up here.
            DeviceInfo = deviceInfo;
            this.ShowModalBack = true;
            this.SetActiveTab(1);
            BackCommand = new Command(() =>
            {
                // Back pops the current modal page with animation.
                Navigation.PopModalAsync(true);
            });
            GoToTab1Command = new Command(() =>
            {
                this.SetActiveTab(1);

            });

        }

        public void SetActiveTab(int tabNumber)
        {
            ActiveTab = tabNumber;
        }

        //scan part

        /// <summary>
        /// Setup the scanner
        /// </summary>

        public void SetupScanner()
        {
            // Scanning and analyzing are always switched together; Activate's failure paths call
            // this to resume scanning for a retry.
            IsScanning = true;
            IsAnalyzing = true;

        }

        public void StopScanner()
        {
            IsScanning = false;
            IsAnalyzing = false;
        }

        /// <summary>
        /// Show Pin Setup
        /// </summary>
        public void GotoPinActivation(bool QRUsed = false)
        {
            // Activate calls this from inside Task.Run, so the work is posted to the main thread
            // before it touches the UI or navigates.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (QRUsed == true)
                {
                    // The success toast is shown only when the code came from a QR scan.
                    await Extensions.ShowBannerToast(Resource.Message_ValidQRCode, default(TimeSpan), ToastTypes.Success);
                }

                PinSetupViewModel pinsetupVM = new PinSetupViewModel(Branding, Navigation, Settings, Client, Dialogs,Stats, DeviceInfo);
                // The PIN setup page receives the entered code, the client ID and the token kept
                // by a successful activation, packed in that order.
                pinsetupVM.Init(new Tuple<string, string, TokenModel>(ActivationCode, ClientID, ActivationToken));

                // The view shows as busy for one second before the modal is pushed.
                IsBusy = true;
                await Task.Delay(1000);
                IsBusy = false;
                await Navigation.PushModalAsync(pinsetupVM);

            });
        }

        /// <summary>
        /// Initial and maximum count are both 1, so at most one activation body can run at a time.
        /// </summary>
        private SemaphoreSlim _activationSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Activate GARTEDOR application functionality
        /// </summary>
        /// <returns>Task</returns>
        public async Task Activate(bool QRUsed = false)
        {
            // A request starts only when both fields are filled, no request is running and the
            // device is not already marked activated.
            if (IsFormFilled && !IsActivationRunning && !IsActivated)
            {
                // If demo and demo => we force the demo service
                if (this.ActivationCode.Equals("demo", StringComparison.OrdinalIgnoreCase) && this.ClientID.Equals("demo", StringComparison.OrdinalIgnoreCase))
                    Client.CurrentClientServiceType = RestClientServiceTypes.Demo;
                else
                    Client.CurrentClientServiceType = RestClientServiceTypes.Prod;

                ErrorMessage = string.Empty;

                App.Logger.Debug("ActivationViewModel.AutoActivate", $"{ClientID}");

                // An unknown client ID stops here, before any busy or activation flags are set, so
                // nothing needs to be reset on this path.
                if (Settings.BaseURIFromClientID(ClientID) == null)
                {
                    ErrorMessage = Resource.Message_InvalidClientId;
                    await Extensions.ShowBannerToast(ErrorMessage, default(TimeSpan), ToastTypes.Error);
                    return;
                }
                IsBusy = true;
                StopScanner();
                // Marking the device activated before the request makes the guard above turn away
                // repeated taps; the failure and exception paths set it back to false.
                IsActivated = true;

                // It may be usefull to only activate one
                IsActivationRunning = true;

                await Task.Run(async () =>
                {



                    // This waits at most 5 milliseconds for the semaphore; if another activation
                    // holds it, only the running flag is cleared and nothing is sent.
                    if (!_activationSemaphore.Wait(5))
                    {
                        Device.BeginInvokeOnMainThread(() => { IsActivationRunning = false; });
                        return;
                    }
                    /** activate code **/
                    try
                    {
                        // The client ID is saved to settings before the request is made.
                        Settings.ClientID = ClientID;

                        // Manufacturer followed by at most the first 10 characters of the model,
                        // so a 14-character model contributes 10; a null model is replaced by the
                        // device idiom name.
                        string deviceModel = $"{Settings.DeviceInfo.Manufacturer} {Settings.DeviceInfo.Model?.Substring(0, Math.Min(Settings.DeviceInfo.Model.Length, 10)) ?? Device.Idiom.ToString()}";

                        // Platform, operating system and idiom joined by spaces; this string and
                        // the model string are both cut to 32 characters when the request is
                        // built.
                        string deviceOS = $"{Device.RuntimePlatform} {Settings.DeviceInfo.OperatingSystem} {Device.Idiom.ToString()}";

                        // Assign parameters for the TokenAccessActivation
                        ActivationModel request = new ActivationModel()
                        {
                            ActivationCode = ActivationCode,
                            DeviceModel = deviceModel.Length > 32 ? deviceModel.Substring(0, 32) : deviceModel,
                            DeviceOS = deviceOS.Length > 32 ? deviceOS.Substring(0, 32) : deviceOS,
                            DeviceType = Device.RuntimePlatform
                        };
                        // The outcome depends on the returned status, not on an exception: Ok
                        // continues to PIN setup and every other status is mapped to a message
                        // below.
                        RestResponseModel<TokenModel> tokenResponse = await Client.TokenAccessActivation(request);
                        if (tokenResponse.Status == GARTEDORRestStatus.Ok)
                        {
                            // The token is kept in the public ActivationToken field so that
                            // GotoPinActivation can pass it to the PIN setup page.
                            ActivationToken = tokenResponse.Data;

                            IsActivated = true;

                            GotoPinActivation(QRUsed);
                            StopScanner();
                        }
                        else
                        {
                            // The failure handling is posted to the main thread because it updates
                            // bound properties and shows a toast.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                switch (tokenResponse.Status)
                                {
                                    // No connection asks the user to retry online, Forbidden and
                                    // Error mean a bad activation code, and any other status is
                                    // shown as a server error.
                                    case GARTEDORRestStatus.NoConnection:
                                        ErrorMessage = Resource.MessageBox_NeedInternet_Connection_Retry_Message;
                                        break;
                                    case GARTEDORRestStatus.Forbidden:
                                    case GARTEDORRestStatus.Error:
                                        ErrorMessage = Resource.Message_InvalidActivationCode;
                                        break;
                                    default:
                                        ErrorMessage = Resource.Message_ServerError;
                                        break;
                                }
                                GARTEDOR.Mobile.Core.Extensions.VibrateFor(250);
                                await Extensions.ShowBannerToast(ErrorMessage, default(TimeSpan), ToastTypes.Error);
                                // Clearing IsActivated and restarting the scanner lets the guard
                                // in Activate accept a new attempt.
                                IsActivated = false;
                                SetupScanner();
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception is logged, reported as a server error and resets the state
                        // for a retry.
                        App.LogNativeError(nameof(ActivationViewModel) + "." + nameof(Activate), e);
                        // An exception gets the same reset as a failed status, but its toast
                        // always says server error.
                        Device.BeginInvokeOnMainThread(async () => { IsActivated = false; SetupScanner(); await Extensions.ShowBannerToast(Resource.Message_ServerError, default(TimeSpan), ToastTypes.Error); });
                    }
                    finally
                    {
                        // This runs only after the semaphore was acquired, because the early
                        // return above happens before the try, so every release matches an earlier
                        // acquire; the running and busy flags are then cleared on the main thread.
                        _activationSemaphore.Release();
                        Device.BeginInvokeOnMainThread(async () => { IsActivationRunning = false; IsBusy = false; });
                    }
                });
            }
        }

        /// <summary>
        /// Validate the Pin form
        /// </summary>
        public virtual bool Validate()
        {
            // The base implementation reports the form as not valid; it is virtual so that derived
            // view models can supply their own check.
            return false;
        }


        public void ResetHelpers()
        {
            // Clears both PIN feedback flags so that neither the wrong nor the correct message
            // stays visible.
            WrongPinEntered = false;
            CorrectPinEntered = false;
        }
        #endregion
    }
}
