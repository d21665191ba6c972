/*
 * Drives the start screen through three commands. StartCommand pushes the QR activation modal,
 * TermsConditionsCommand pushes the terms modal, and StartSSOCommand executes LaunchSSOCommand on
 * an SsoViewModel. The SsoViewModel comes from the page locator in the constructor and is
 * recreated on demand if SSOVM has been cleared. Each command posts its work to the main thread
 * and returns at once, and the two push commands hold IsBusy true while they await the push.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.Views;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class AppStarterViewModel : ViewModel
    {
        #region Props

        private IPageLocator pageLocater;
        private ICommand startCommand;
        private SsoViewModel ssoVM;
        private ICommand startSSOCommand;
        private ICommand termsConditionsCommand;

        public SsoViewModel SSOVM
        {
            get => ssoVM;
            set
            {
                if (Equals(ssoVM, value)) return;
                ssoVM = value;
                OnPropertyChanged(nameof(SSOVM));
            }
        }

        public ICommand StartCommand
        {
            get { return startCommand; }
            set
            {
                if (Equals(startCommand, value)) return;
                startCommand = value;
                OnPropertyChanged("StartCommand");
            }
        }

        public ICommand StartSSOCommand
        {
            get => startSSOCommand;
            set
            {
                if (Equals(startSSOCommand, value)) return;
                startSSOCommand = value;
                OnPropertyChanged(nameof(StartSSOCommand));
            }
        }

        public ICommand TermsConditionsCommand
        {
            get
            {
                return termsConditionsCommand;
            }
            set
            {
                if (Equals(termsConditionsCommand, value)) return;
                termsConditionsCommand = value;
                OnPropertyChanged(nameof(TermsConditionsCommand));
            }
        }
        #endregion

        #region Ctor

        public AppStarterViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService, IPageLocator pageLocator)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService,
                statisticsService)
        {
            pageLocater = pageLocator;

            // SSOVM is still null at this point, so a new SsoViewModel is always created here from
            // the locator.
            SSOVM = SSOVM ?? pageLocater.CreateViewModel<SsoViewModel>();

            StartCommand = new Command(() =>
            {
                // BeginInvokeOnMainThread does not wait, so Execute returns before the push
                // finishes. IsBusy is reset only after the awaited push completes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = true;
                    await Navigation.PushModalAsync(typeof(QrActivationViewModel));
                    IsBusy = false;
                });
            });

            StartSSOCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Gets a new SSO view model if SSOVM was set to null after construction, then
                    // launches SSO. LaunchSSOCommand is skipped when it is null.
                    this.SSOVM = this.SSOVM ?? pageLocater?.CreateViewModel<SsoViewModel>();
                    SSOVM.LaunchSSOCommand?.Execute(null);
                });
            });

            TermsConditionsCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = true;
                    // Uses the same pattern as StartCommand: IsBusy covers only the awaited modal
                    // push.
                    await Navigation.PushModalAsync(typeof(TermsAndConditionsViewModel));
                    IsBusy = false;
                });
            });
        }
        #endregion
    }
}
