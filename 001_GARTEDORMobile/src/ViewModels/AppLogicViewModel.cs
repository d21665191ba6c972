/*
 * Reacts to app-wide MessagingCenter notices (account resets, maintenance, requests for the main
 * page or a startup sync) and chooses which view model becomes the app's main page from the
 * activation, SSO, authentication and sync state held in Settings. The constructor stores the sync
 * services, the account sync view model and the data repository taken from Settings, then
 * subscribes; Dispose unsubscribes. Reset clears settings, calendar, repository and branding and
 * restarts data sync, and ResolveMainPage or NavigateToAccountSyncVM then queue the page change on
 * the UI thread. The isAppReset flag, shared by Reset, ShowResetDialog and SetupMainNavigation,
 * stops repeated deactivation notices from starting another reset.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class AppLogicViewModel : ViewModel
    {
        #region Private

        private IDataSyncService _dataSync;

        /// <summary>
        /// Raises PropertyChanged only when a different instance is assigned; assigning the same
        /// service again is skipped by the Equals check.
        /// </summary>
        private IDataSyncService DataSync
        {
            get => _dataSync;
            set
            {
                if (Equals(_dataSync, value))
                    return;
                _dataSync = value;
                OnPropertyChanged(nameof(DataSync));
            }
        }

        private ICalendarSyncService _calendarSync;

        /// <summary>
        /// Follows the same change-notifying pattern as DataSync; Reset calls its Reset between
        /// clearing Settings and restarting data sync.
        /// </summary>
        private ICalendarSyncService CalendarSync
        {
            get => _calendarSync;
            set
            {
                if (Equals(_calendarSync, value))
                    return;
                _calendarSync = value;
                OnPropertyChanged(nameof(CalendarSync));
            }
        }

        /// <summary>
        /// Reset stops its general sync timer, and it is disposed before each navigation to the
        /// account sync page.
        /// </summary>
        private AccountSyncViewModel accSyncVM;
        /// <summary>
        /// Serializes callers of ResolveMainPage while they queue their work on the UI thread.
        /// </summary>
        private readonly object _syncRoot = new object();

        #endregion

        #region _ctr

        public AppLogicViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService, IDataSyncService dataSyncService, ICalendarSyncService calendarSyncService, AccountSyncViewModel accountSyncViewModel) :
            base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            DataSync = dataSyncService;
            CalendarSync = calendarSyncService;
            // Read from Settings once, here; Reset later calls Reset on this same reference.
            DataRepo = Settings.DataRepo;
            accSyncVM = accountSyncViewModel;
            // Subscribing in the constructor means messages are handled from the moment the view
            // model is created.
            SubscribeToAppEvents();
        }

        #endregion

        #region AppLogicProtocol

        private IDataRepository DataRepo;

        private async Task ShowResetDialog()
        {
            // Once a reset has started, further deactivation notices do nothing until
            // SetupMainNavigation clears the flag on reaching the main navigation page.
            if (isAppReset)
                return;
            // Set at once, so notices that arrive while the reset runs do not reset again.
            isAppReset = true;

            // SSO accounts get their own deactivation text; every other account gets the general
            // one.
            var errorMessage = Settings.UsesSSO
                ? Resource.Message_SSO_AccountDeactivated
                : Resource.Message_AccountDeactivate;

            // Awaiting the Finally-built observable subscribes to it, so the reset runs first and
            // the alert is shown after the sequence ends, even when it ends in an error, which is
            // logged. On Android the main page is resolved only after a 400 ms delay.
            await Reset(false).ToObservable()
                .Delay(TimeSpan.FromMilliseconds(Device.RuntimePlatform == Device.Android ? 400 : 0))
                .Do(async result =>
                {
                    // Runs once, for the single value Reset produces, because Reset(false) leaves
                    // resolving the main page to this step.
                    await ResolveMainPage();
                })
                .Finally(async () =>
                {
                    if (Device.RuntimePlatform == Device.Android)
                        await Task.Delay(400);
                    await Dialogs.AlertAsync(errorMessage);
                })
                .Catch((Exception e) =>
                {
                    // Replacing the error with a single Unit lets the await finish normally
                    // instead of throwing; Finally sits before Catch, so the alert still follows a
                    // failed reset.
                    App.LogNativeError(nameof(AppLogicViewModel) + "." + nameof(ShowResetDialog), e);
                    return Observable.Return(Unit.Default);
                });
        }

        private async Task ShowMaintenanceDialog(DateTime arg)
        {
            // Resolves the sync service from the container rather than using the injected
            // DataSync, and stops it before any navigation.
            App.Container.Resolve<IDataSyncService>().Stop();

            await LoadOnConfigLoaded();

            // For example, a UTC time of 10:00 on a device at UTC+2 becomes 12:00 local; if it is
            // 11:00 locally, the alert shows the date in full ("f") format, otherwise the no-date
            // text.
            DateTime lockedEvent = arg.ToLocalTime();

            if (lockedEvent > DateTime.Now)
            {
                string maintenanceAlert =
                    string.Format(Resource.Maintenance_Alert_Body_Date, $"{lockedEvent:f}");
                await Dialogs.AlertAsync(maintenanceAlert, Resource.Maintenance_Alert_Title);
            }
            else
            {
                await Dialogs.AlertAsync(Resource.Maintenance_Alert_Body_NoDate, Resource.Maintenance_Alert_Title);
            }
        }

        /// <summary>
        /// Until the account configuration has loaded, the account sync page is shown instead of
        /// the main page.
        /// </summary>
        private async Task LoadOnConfigLoaded()
        {
            if (Settings.SyncState != AccountSyncState.ConfigLoaded)
            {
                await NavigateToAccountSyncVM();
            }
            else
            {
                await ResolveMainPage();
            }
        }

        private async Task NavigateToAccountSyncVM()
        {
            // Only queues the work on the UI thread, so an awaiting caller resumes before the page
            // has changed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                accSyncVM.Dispose();
                await Navigation.SetMainPage(typeof(AccountSyncViewModel), false);
            });
        }

        public async Task ResolveMainPage()
        {
            // The lock covers only queuing; the page choice itself runs later on the UI thread,
            // outside the lock, and the caller's await finishes once the work is queued.
            lock (_syncRoot)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var isTabbed = false;
                    Type targetType = null;
                    // Activation not completed leads to the app starter; completed with SSO or
                    // already authenticated leads to the tabbed main navigation; otherwise a login
                    // page is shown.
                    if (Settings.ActivationState == ActivationState.Completed)
                    {
                        if (Settings.UsesSSO)
                        {
                            // For SSO the PIN, activation token and authenticated flag are filled
                            // in here, so no login page is shown.
                            Settings.Pin = "000000";
                            Settings.ActivationToken = Settings.GetActivationToken();
                            Settings.IsAuthenticated = true;
							
							// StartServices runs on a pool thread and is awaited before main
							// navigation is chosen.
							await Task.Factory.StartNew(() =>
                            {
                                App.StartServices();
                            });

                            SetupMainNavigation(out isTabbed, out targetType);
                        }
                        else if (Settings.IsAuthenticated)
                        {
                            SetupMainNavigation(out isTabbed, out targetType);
                        }
                        else
                        {
                            // Which login page is shown depends on Settings.UsesPinPassword.
                            targetType = Settings.UsesPinPassword ? typeof(LoginViewModel) : typeof(OldLoginViewModel);
                        }
                    }
                    else
                    {
                        targetType = typeof(AppStarterViewModel);
                    }

                    // Not awaited, so the message below goes out as soon as SetMainPage returns
                    // its task.
                    Navigation.SetMainPage(targetType,isTabbed);

                    // Only the main navigation target sends the initial-load notice.
                    if (targetType == typeof(MainNavigationViewModel))
                    {
                        MessagingCenter.Send(this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE",
                            new MainViewModelArg(false));
                    }
                });
            }
        }

        /// <summary>
        /// This is the only place that clears isAppReset, so the reset guard lifts only when the
        /// main navigation page is chosen.
        /// </summary>
        private void SetupMainNavigation(out bool isTabbed, out Type targetType)
        {
            isTabbed = true;
            isAppReset = false;
            targetType = typeof(MainNavigationViewModel);
        }

        /// <summary>
        /// Set by ShowResetDialog and at the end of Reset; cleared only by SetupMainNavigation.
        /// </summary>
        private bool isAppReset;

        /// <summary>
        /// Data sync is stopped before Settings, calendar and repository are cleared and started
        /// again afterwards; the null-conditionals skip a missing account sync view model or timer.
        /// </summary>
        public async Task Reset(bool resolveMainPage = true)
        {
            accSyncVM?.generalSyncTimer?.Stop();
            DataSync.Stop();

            Settings.Reset();
            CalendarSync.Reset();
            DataSync.Start();
            DataRepo.Reset();

            await Branding.UpdateBranding();

            // ShowResetDialog passes false and resolves the main page itself after its delay.
            if (resolveMainPage)
                await ResolveMainPage();
            // Set even when the page was just resolved, so deactivation notices are ignored until
            // main navigation is reached again.
            isAppReset = true;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Unsubscribing first keeps the messaging center from calling handlers on a disposed view
        /// model.
        /// </summary>
        public override void Dispose()
        {

            UnsubscribeFromAppEvents();
            base.Dispose();
        }

        #endregion

        #region MessageSubscription

        public override void SubscribeToAppEvents()
        {
            // Clearing old subscriptions first means calling this again does not register a second
            // handler for the same message.
            UnsubscribeFromAppEvents();

            // A reset notice from RestClientService shows the deactivation dialog; reset notices
            // from the other senders call Reset directly, which also resolves the main page.
            MessagingCenter.Subscribe<RestClientService>(this,
                "MSG_APP_PERFORM_RESET",
                async (sender) => await ShowResetDialog());

            MessagingCenter.Subscribe<RestClientService, DateTime>(this,
                "MSG_APP_MAINTENANCE",
                async (sender, arg) => await ShowMaintenanceDialog(arg));

            MessagingCenter.Subscribe<LoginViewModel>(this,
                "MSG_APP_PERFORM_RESET",
                async (arg) => await Reset());
            
            MessagingCenter.Subscribe<OldLoginViewModel>(this,
                "MSG_APP_PERFORM_RESET",
                async (arg) => await Reset());
            
            MessagingCenter.Subscribe<MainNavigationViewModel>(this,
                "MSG_APP_PERFORM_RESET",
                async (arg) => await Reset());

            MessagingCenter.Subscribe<LoginViewModel>(this,
                "MSG_APP_NEEDS_MAIN_PAGE",
				async (arg) => await LoadOnConfigLoaded());

            MessagingCenter.Subscribe<SsoViewModel>(this,
                "MSG_APP_NEEDS_STARTUP_SYNC",
                async (arg) => await NavigateToAccountSyncVM());

            MessagingCenter.Subscribe<PinSetupViewModel>(this,
                "MSG_APP_NEEDS_STARTUP_SYNC",
                async (arg) => await NavigateToAccountSyncVM());
            
            MessagingCenter.Subscribe<AccountViewModel>(this,
                "MSG_APP_PERFORM_RESET",
                async (arg) => await Reset());

            MessagingCenter.Subscribe<AccountViewModel>(this,
                "MSG_APP_NEEDS_MAIN_PAGE",
                async (arg) => await LoadOnConfigLoaded());
        }

        /// <summary>
        /// Each call must use the same sender type, and argument type, as its subscription, or that
        /// handler stays registered.
        /// </summary>
        public override void UnsubscribeFromAppEvents()
        {
            MessagingCenter.Unsubscribe<RestClientService>(this, "MSG_APP_PERFORM_RESET");
            MessagingCenter.Unsubscribe<RestClientService, DateTime>(this, "MSG_APP_MAINTENANCE");
            MessagingCenter.Unsubscribe<OldLoginViewModel>(this, "MSG_APP_PERFORM_RESET");
            MessagingCenter.Unsubscribe<LoginViewModel>(this, "MSG_APP_PERFORM_RESET");
            MessagingCenter.Unsubscribe<LoginViewModel>(this, "MSG_APP_NEEDS_MAIN_PAGE");
            MessagingCenter.Unsubscribe<MainNavigationViewModel>(this, "MSG_APP_PERFORM_RESET");
            MessagingCenter.Unsubscribe<SsoViewModel>(this, "MSG_APP_NEEDS_STARTUP_SYNC");
            MessagingCenter.Unsubscribe<PinSetupViewModel>(this, "MSG_APP_NEEDS_STARTUP_SYNC");
            MessagingCenter.Unsubscribe<AccountViewModel>(this, "MSG_APP_PERFORM_RESET");
            MessagingCenter.Unsubscribe<AccountViewModel>(this, "MSG_APP_NEEDS_MAIN_PAGE");
        }

        #endregion
    }
}
