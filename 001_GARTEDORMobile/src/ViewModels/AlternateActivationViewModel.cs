/*
 * Backs an activation screen where the user types an activation code and client ID instead of
 * scanning. Validate checks both fields and that the client ID maps to a base URI, and NextCommand
 * hands off to the inherited Activate(false). The constructor also fills HowToList with four
 * numbered instruction steps from resources, and GoToQRCommand pops the modal. ActivationCode,
 * ClientID, ErrorMessage and IsActivated come from ActivationViewModel, so most of the shared
 * state lives in the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views;
using Polly;
using Polly.Retry;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class AlternateActivationViewModel : ActivationViewModel
    {
        #region Props

        private ICommand noQR;
        private ICommand goToQr;
        private ICommand next;
        private TokenModel _activationToken;
        private ObservableRangeCollection<HowToModel> _howToList = new ObservableRangeCollection<HowToModel>();
        private ICommand _autoActivateCommand;
        private ICommand _scanCommand;

        private SemaphoreSlim _activationSemaphore = new SemaphoreSlim(1, 1);

        public ICommand NoQRCommand

        {
            get => noQR;
            set
            {
                if (Equals(noQR, value)) return;
                noQR = value;
                OnPropertyChanged(nameof(NoQRCommand));
            }
        }

        public ICommand GoToQRCommand
        {
            get => goToQr;
            set
            {
                if (Equals(goToQr, value)) return;
                goToQr = value;
                OnPropertyChanged(nameof(GoToQRCommand));
            }
        }

        public ICommand NextCommand
        {
            get => next;
            set
            {
                if (Equals(next, value)) return;
                next = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }

        /// <summary>
        /// Routes the base class's default action to NextCommand, so it follows whatever instance
        /// NextCommand holds when it is read.
        /// </summary>
        public override ICommand DefaultCommand => NextCommand;

        public ObservableRangeCollection<HowToModel> HowToList
        {
            get => _howToList;
            set
            {
                if (Equals(_howToList, value)) return;
                _howToList = value;
                OnPropertyChanged(nameof(HowToList));
            }
        }

        public ICommand AutoActivateCommand
        {
            get => _autoActivateCommand;
            private set
            {
                if (Equals(_autoActivateCommand, value)) return;
                _autoActivateCommand = value;
                OnPropertyChanged(nameof(AutoActivateCommand));
            }
        }

        public ICommand ScanCommand
        {
            get => _scanCommand;
            private set
            {
                if (Equals(_scanCommand, value)) return;
                _scanCommand = value;
                OnPropertyChanged(nameof(ScanCommand));
            }
        }

        #endregion

        #region Ctor-Preview

        public AlternateActivationViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService, IDeviceInfo deviceInfo) : base(
            brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService,
            deviceInfo)
        {
            // Pops this modal, passing false to PopModalAsync, which returns to the screen that
            // pushed it.
            GoToQRCommand = new Command(async () => await Navigation.PopModalAsync(false));
            NextCommand = new Command(async () => await Activate(false));

            #region HowToList

            var steps = new List<HowToModel>();
            var stepList = new List<string>
            {
                Resource.Alternate_ActivationView_Step1,
                Resource.Alternate_ActivationView_Step2,
                Resource.Alternate_ActivationView_Step3,
                Resource.Alternate_ActivationView_Step4
            };

            // Position is 1-based from IndexOf, so the four steps get 1 to 4. IndexOf returns the
            // first match, so two equal step texts would both get the lower position.
            stepList.ForEach(step => { steps.Add(new HowToModel { Position = stepList.IndexOf(step) + 1, Description = step}); });
            // Adds the built steps to the existing collection instead of replacing HowToList, so
            // bindings to the current instance stay attached.
            HowToList.AddRange(steps, NotifyCollectionChangedAction.Add);

            #endregion
        }

        #endregion

        #region Logic

        /// <summary>
        /// Checks in order and stops at the first failure, leaving ErrorMessage set for it: first
        /// an empty code, then an empty client ID, then a client ID that Settings cannot turn into
        /// a base URI. Both client ID failures share the same message.
        /// </summary>
        public override bool Validate()
        {
            if (string.IsNullOrEmpty(ActivationCode))
            {
                ErrorMessage = Resource.Message_InvalidActivationCode;
                return false;
            }
            else if (string.IsNullOrEmpty(ClientID))
            {
                ErrorMessage = Resource.Message_InvalidClientId;
                return false;
            }
            else if (Settings.BaseURIFromClientID(ClientID) == null)
            {
                ErrorMessage = Resource.Message_InvalidClientId;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears IsActivated before the base handler runs, so the page is treated as not activated
        /// each time it appears.
        /// </summary>
        public override void OnAppearing()
        {
            IsActivated = false;
            base.OnAppearing();
        }
        #endregion

    }
}
