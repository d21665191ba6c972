/*
 * Checks a six-character PIN typed on a modal page against a stored hash and reports the result
 * through callbacks. Init takes the title, hint and both callbacks from a
 * PinVerificationViewModelArg. Each change to Pin raises PropertyChanged, and the view model
 * listens to its own event. Once Pin reaches six characters, Validate hashes it and compares the
 * hash with Settings.PinHash. A match runs SuccesfulBackCommand, which calls the success callback
 * and then pops the modal; a mismatch shows an alert, sets WrongPinEntered and clears Pin.
 * BackCommand and the hardware back button call the unsuccessful callback before popping.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class PinVerificationViewModel : ActivationViewModel
    {
        /// <summary>
        /// Starts empty rather than null, so IsFormFilled is false and Pin.Length can be read
        /// before the first input arrives.
        /// </summary>
        private string pin = string.Empty;

        private string hintMessage;

        /// <summary>
        /// The length at which the change handler runs validation; Pin values of any other length
        /// are never checked.
        /// </summary>
        private const int requiredPinLength = 6;
        private IEncryptionService encryption;
        /// <summary>
        /// Both callbacks are set only in Init. They stay null when Init receives no
        /// PinVerificationViewModelArg, and the ?.Invoke calls then do nothing.
        /// </summary>
        private Action SuccessfulCallBack = null;
        private Action UnsuccessfulCallBack = null;

        public string HintMessage
        {
            get => hintMessage;
            set
            {
                if (string.Equals(hintMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                hintMessage = value;
                OnPropertyChanged(nameof(HintMessage));
            }
        }

        /// <summary>
        /// Depends on Pin, so the Pin setter raises a change notification for IsFormFilled as well
        /// as for Pin.
        /// </summary>
        public override bool IsFormFilled => !string.IsNullOrWhiteSpace(Pin);


        public string Pin
        {
            get => pin;
            set
            {
                if (string.Equals(pin, value, StringComparison.Ordinal))
                {
                    return;
                }

                pin = value;

                // The Pin notification raised here drives the verification handler. Assigning the
                // same value returns early above, so it raises nothing and does not validate
                // again.
                OnPropertyChanged(nameof(IsFormFilled));
                OnPropertyChanged(nameof(Pin));
            }
        }

        private ICommand _successfulBackCommand;

        public ICommand SuccesfulBackCommand
        {
            get=>_successfulBackCommand;
            set
            {
                if (Equals(_successfulBackCommand, value))
                {
                    return;
                }

                _successfulBackCommand = value;
                OnPropertyChanged(nameof(SuccesfulBackCommand));
            }
        }

        public PinVerificationViewModel(
            IBrandingService brandingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService,
            IDialogService dialogService,
            IStatisticsService statisticsService,
            IDeviceInfo deviceInfo,
            IEncryptionService encryptionService)
            : base(
                brandingService,
                navigationService,
                settingsService,
                restClientService,
                dialogService,
                statisticsService,
                deviceInfo)
        {
            this.encryption = encryptionService;
            // The command argument is ignored, and going back always counts as unsuccessful: the
            // unsuccessful callback runs on the main thread before the modal is popped.
            BackCommand = new Command<object>(async (isVerifiedArg) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UnsuccessfulCallBack?.Invoke();
                    await Navigation.PopModalAsync();
                });
            });

            SuccesfulBackCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The success callback runs before the pop, and the 100 ms delay pushes the
                    // pop after it.
                    SuccessfulCallBack?.Invoke();
                    
                    //Trick to create a delay before calling the onPop
                    await Task.Delay(100);   

                    await Navigation.PopModalAsync();
                });
            });

            // Checks run on Pin changes rather than on a submit action. The handler is removed in
            // OnDisappearing and added again in OnAppearing.
            this.PropertyChanged += PinVerificationViewModel_PropertyChanged;
        }
        public override void Init(object args)
        {
            base.Init(args);
            // Without a PinVerificationViewModelArg, the title, hint and callbacks keep their
            // current values.
            if (args is PinVerificationViewModelArg arg)
            {
                this.ViewTitle = arg.ViewTitle;
                this.HintMessage = arg.Hint;
                this.SuccessfulCallBack = arg.SuccessfulCallback;
                this.UnsuccessfulCallBack = arg.UnsuccessfulCallback;
            }
        }
        public override bool Validate()
        {
            Core.Extensions.VibrateFor();

            this.ResetHelpers();
            
            // The PIN is wrapped in fixed text before SHA-256 hashing. Settings.PinHash must be
            // made with the same wrapping, or no PIN can ever match.
            string  pinHash = encryption.GetSHA256Hash($"gartedor{Pin}neo", true);
            if (!pinHash.Equals(this.Settings.PinHash))
            {
                this.Dialogs.Alert(Resource.Message_PinIncorrect);
                WrongPinEntered = true;
                // Clearing Pin raises another Pin change, but the handler then sees length 0 and
                // returns, so validation does not run again.
                Pin = string.Empty;
                return false;
            }
            CorrectPinEntered = true;
            return true;
        }

        private void PinVerificationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Example: as digits are typed one by one, lengths 1 to 5 return here and length 6
            // validates. Changes to other properties, such as HintMessage, are ignored.
            if (e.PropertyName != nameof(Pin) ||Pin.Length != requiredPinLength)
            {
                return;
            }
            if(!this.Validate())
            {
                return;
            }

            // The parameterless Command ignores the true argument; success pops the page through
            // the main thread.
            SuccesfulBackCommand?.Execute(true);
        }

        public override bool OnBackButtonPressed(Action callback)
        {
            // Returning true marks the back press as handled here; the callback parameter is not
            // invoked.
            BackCommand.Execute(null);
            return true;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Shown again after another page: Pin changes are checked again. Removing first keeps
            // a single handler on the first showing.
            this.PropertyChanged -= this.PinVerificationViewModel_PropertyChanged;
            this.PropertyChanged += this.PinVerificationViewModel_PropertyChanged;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Once unsubscribed, later Pin changes are no longer checked until the page appears again.
            this.PropertyChanged -= this.PinVerificationViewModel_PropertyChanged;
        }
    }
}
