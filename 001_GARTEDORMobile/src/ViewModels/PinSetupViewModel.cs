/*
 * Runs the six-digit PIN step of device activation: the user enters a PIN, it is checked for
 * strength, and then the user confirms it. A PropertyChanged handler registered in the constructor
 * drives the flow. Once Pin1 reaches six characters it sets PinValid, which opens the confirmation
 * field or shows an invalid-PIN popup. Once Pin2 reaches six characters it calls ContinueToApp,
 * which validates the pair, stores the PIN and activation token, and authenticates in the
 * background. On success ContinueToApp finishes activation and asks for a startup sync; on failure
 * it rolls back authentication and closes the modal.
 */
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class PinSetupViewModel : ActivationViewModel
    {
        /// <summary>
        /// Both services are resolved from the app container in the constructor rather than passed
        /// in.
        /// </summary>
        private readonly IPageLocator pageLocator;
        private readonly INotificationsTokenHandler notificationsTokenHandler;

        private string headerMessage = Resource.PinSetupView_SubHeader2_Label;
        public string HeaderMessage
        {
            get { return headerMessage; }
            set
            {
                if (String.Equals(headerMessage, value, StringComparison.Ordinal))
                {
                    return;
                }
                headerMessage = value;
                OnPropertyChanged(nameof(HeaderMessage));
            }
        }

        /// <summary>
        /// The submit state needs activation code, client ID and both PIN entries all to be
        /// non-blank.
        /// </summary>
        public override bool IsFormFilled
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ActivationCode)
                    && !string.IsNullOrWhiteSpace(ClientID)
                    && !string.IsNullOrWhiteSpace(Pin1)
                    && !string.IsNullOrWhiteSpace(Pin2);
            }
        }

        /// <summary>
        /// Plain equality of the two entries; it says nothing about length or strength.
        /// </summary>
        public bool IsPinValid
        {
            get { return string.Equals(Pin1, Pin2); }
        }

        private string pin1 = string.Empty;
        public string Pin1
        {
            get { return pin1; }
            set
            {
                if (String.Equals(pin1, value, StringComparison.Ordinal))
                {
                    return;
                }
                pin1 = value;
                // Raised together with Pin1 because the handler may flip PinValid, and because
                // IsPinValid and IsFormFilled both read this value.
                OnPropertyChanged(nameof(CanShowPin2View));
                OnPropertyChanged(nameof(IsPinValid));
                OnPropertyChanged(nameof(IsFormFilled));
                OnPropertyChanged(nameof(Pin1));
            }
        }

        private string pin2 = string.Empty;
        public string Pin2
        {
            get { return pin2; }
            set
            {
                if (String.Equals(pin2, value, StringComparison.Ordinal))
                {
                    return;
                }
                pin2 = value;
                OnPropertyChanged(nameof(IsPinValid));
                OnPropertyChanged(nameof(IsFormFilled));
                OnPropertyChanged(nameof(Pin2));
            }
        }

        /// <summary>
        /// The confirmation field is shown only after the first PIN has passed the strength check.
        /// </summary>
        public bool CanShowPin2View
        {
            get { return PinValid; }
        }

        private bool pinValid;
        public bool PinValid
        {
            get { return pinValid; }
            set
            {
                if (pinValid == value)
                {
                    return;
                }
                pinValid = value;
                OnPropertyChanged(nameof(CanShowPin2View));
                OnPropertyChanged(nameof(PinValid));
            }
        }

        public PinSetupViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService, IDeviceInfo deviceInfo) : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService, deviceInfo)
        {
            // Resolved from the container here rather than injected through the constructor.
            pageLocator = App.Container.Resolve<IPageLocator>();
            notificationsTokenHandler = App.Container.Resolve<INotificationsTokenHandler>();

            ViewTitle = Resource.Title_PinSetupView;

            // Removes any "TryAgain" subscription for this instance before going back, so the
            // popup cannot call back into a view model that has left.
            BackCommand = new Command(() =>
            {
                MessagingCenter.Unsubscribe<InvalidPinPopupViewModel>(this, "TryAgain");
                Navigation.PopModalToRootAsync();
            });

            // Runs after every property change notification, so the length checks fire as the user
            // types. A six-digit Pin2 submits right away, even if Pin1 was never marked valid;
            // Validate then catches a mismatch.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Pin2) && Pin2.Length == 6)
                {
                    ContinueToApp();
                }

                if (e.PropertyName == nameof(Pin1) && Pin1.Length == 6)
                {
                    // A weak first PIN sets PinValid false, which hides the confirmation field,
                    // and opens the popup.
                    if (!CheckIfPinValid(Pin1))
                    {
                        PinValid = false;
                        OpenInvalidPinPopup();
                        return;
                    }
                    PinValid = true;
                }
            };
        }

        /// <summary>
        /// A non-null argument is expected to be a tuple of activation code, client ID and
        /// activation token from the previous activation step.
        /// </summary>
        public override void Init(object args)
        {
            base.Init(args);
            if (args != null)
            {
                var activationArgs = args as Tuple<string, string, TokenModel>;
                ActivationCode = activationArgs.Item1;
                ClientID = activationArgs.Item2;
                ActivationToken = activationArgs.Item3;
            }
        }

        private void OpenInvalidPinPopup()
        {
            // The popup is created and shown on the UI thread because this runs from a property
            // change handler.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var popupViewModel = pageLocator.CreateViewModel<InvalidPinPopupViewModel>();
                await Navigation.ShowPopupAsync(popupViewModel, true, null);
            });
        }

        /// <summary>
        /// A PIN with two or fewer distinct characters is rejected, for example "111111" or
        /// "121212". Otherwise the consecutive-run check decides; "112233" has three distinct
        /// digits and passes the first test.
        /// </summary>
        public bool CheckIfPinValid(string pin)
        {
            if (CountAmountDifferentChars(pin) <= 2)
            {
                return false;
            }
            return CheckForNotConsecutiveNumbers(pin);
        }

        public int CountAmountDifferentChars(string pin)
        {
            // Counts distinct characters, so "123321" gives 3.
            return pin.Distinct().Count();
        }

        /// <summary>
        /// Counts how many neighbouring pairs step up by one character code, then how many step
        /// down by one, and rejects the PIN if either count is 5. For six characters that means a
        /// fully ascending or descending run: "123456" gives 5 ascending steps and "987654" gives 5
        /// descending steps. The steps need not be joined, so "121234" has 4 ascending steps and
        /// passes. Reads pin[0], so the string must not be empty.
        /// </summary>
        public bool CheckForNotConsecutiveNumbers(string pin)
        {
            var ascendingSteps = 0;
            var previous = pin[0];
            for (var i = 1; i < pin.Length; i++)
            {
                var current = pin[i];
                if (previous + 1 == current)
                {
                    ascendingSteps++;
                }
                previous = current;
            }
            if (ascendingSteps == 5)
            {
                return false;
            }

            var descendingSteps = 0;
            previous = pin[0];
            for (var i = 1; i < pin.Length; i++)
            {
                var current = pin[i];
                if (current + 1 == previous)
                {
                    descendingSteps++;
                }
                previous = current;
            }
            if (descendingSteps == 5)
            {
                return false;
            }

            return true;
        }

        private void ContinueToApp()
        {
            ErrorMessage = string.Empty;
            App.Logger.Debug(nameof(ActivationViewModel) + ".OnContinue", "");

            // On failure Validate may set only HeaderMessage, for a mismatch, and leave
            // ErrorMessage empty; in that case no alert is shown.
            if (!Validate())
            {
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    Dialogs.AlertAsync(ErrorMessage, string.Empty, "OK");
                }
                return;
            }

            IsBusy = true;
            // The PIN and token are stored before re-saving encrypted items and before marking the
            // user authenticated, so services started next see the new credentials.
            Settings.Pin = Pin1;
            if (!string.IsNullOrEmpty(ActivationCode))
            {
                Settings.SetActivationToken(ActivationToken);
            }
            Settings.ResaveEncryptedItems();
            Settings.IsAuthenticated = true;
            App.StartServices();

            // Authentication runs off the UI thread; UI changes on failure are sent back through
            // BeginInvokeOnMainThread.
            Task.Run(async () =>
            {
                var response = await Client.Authenticate();
                // The state becomes Activated whatever the server answers; it moves on to
                // Completed only after branding and the notification token are handled on success.
                Settings.ActivationState = ActivationState.Activated;

                if (response.Status == GARTEDORRestStatus.Ok)
                {
                    await Branding.UpdateBranding();
                    notificationsTokenHandler.HandleNotificationToken();
                    Settings.ActivationState = ActivationState.Completed;
                    MessagingCenter.Send(this, "MSG_APP_NEEDS_STARTUP_SYNC");
                }
                else
                {
                    // Forbidden is reported as a deactivated account; any other non-OK status is
                    // reported as a server error.
                    var forbidden = response.Status == GARTEDORRestStatus.Forbidden;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ErrorMessage = forbidden ? Resource.Message_AccountDeactivate : Resource.Message_ServerError;
                        // Undoes the earlier authenticated flag so the app does not treat the
                        // failed activation as signed in.
                        Settings.IsAuthenticated = false;
                        IsBusy = false;
                        Core.Extensions.VibrateFor(500);
                        await Dialogs.AlertAsync(ErrorMessage, string.Empty, "OK");
                        await Navigation.PopModalAsync(true);
                    });
                }
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Checks length first, then equality. A bad length sets ErrorMessage, while a mismatch
        /// sets HeaderMessage and the WrongPinEntered flag instead.
        /// </summary>
        public override bool Validate()
        {
            ResetHelpers();

            if (string.IsNullOrEmpty(Pin1) || Pin1.Length != 6)
            {
                Core.Extensions.VibrateFor(500);
                ErrorMessage = Resource.Message_PinLengthInvalid;
                return false;
            }

            if (!string.Equals(Pin1, Pin2))
            {
                Core.Extensions.VibrateFor(500);
                HeaderMessage = Resource.Message_PinMismatch;
                WrongPinEntered = true;
                return false;
            }

            // Restores the default header text that a previous mismatch replaced.
            HeaderMessage = Resource.PinSetupView_SubHeader2_Label;
            CorrectPinEntered = true;
            return true;
        }
    }
}
