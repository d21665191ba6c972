/*
 * Backs the home screen by exposing feature flags, a list of quick-action menu items, and commands
 * that open tabs, modal pages and popups, plus a pull-to-refresh command that reloads trip,
 * supervision and expense-counter data. The constructor stores the injected services and builds
 * every command as a closure over this instance. It also listens for the client's IsConnected
 * change to recompute the floating-action-button flags. Init must then receive a HomeViewModelArg
 * to set the HasTravel and HasExpense flags and fill QuickOptions, and RefreshHomeCommand later
 * reads those flags to decide which services to pull. Several commands take syncLock, then
 * dispatch to the main thread and set IsBusy around the awaited navigation.
 */
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// Home-screen view model; services and flags are bindable properties, and all behaviour lives
    /// in command closures built in the constructor.
    /// </summary>
    public class HomeViewModel : ViewModel
    {

        #region Command

        private ICommand refreshHomeCommand;

        public ICommand RefreshHomeCommand
        {
            get { return refreshHomeCommand; }
            set
            {
                // Every setter in this class follows this pattern: an equal value returns early,
                // so PropertyChanged is raised only on an actual change and bound views are not
                // refreshed needlessly.
                if (object.Equals(refreshHomeCommand, value))
                    return;
                refreshHomeCommand = value;
                OnPropertyChanged("RefreshHomeCommand");
            }
        }

        #endregion
        #region IsRefreshing

        private bool isRefreshing;

        /// <summary>
        /// Set to true at the start of the RefreshHomeCommand body and back to false in its finally
        /// block; UpcomingTripCommand ignores taps while it is true, and the refresh command's
        /// can-execute delegate reads it.
        /// </summary>
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                if (isRefreshing == value)
                    return;
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        #endregion


        /// <summary>
        /// Get-only, so these two services are fixed at construction; RefreshHomeCommand pulls from
        /// them when supervision or expenses are enabled.
        /// </summary>
        public ISupervisorSyncService SupervisorService { get; }
        public IExpenseCounterService ExpenseCounterService { get; }

        #region Parser

        private IParserService parser;

        public IParserService Parser
        {
            get { return parser; }
            set
            {
                if (object.Equals(parser, value))
                    return;
                parser = value;
                OnPropertyChanged("Parser");
            }
        }

        #endregion

        #region Media

        private IMediaService media;

        public IMediaService Media
        {
            get { return media; }
            set
            {
                if (object.Equals(media, value))
                    return;
                media = value;
                OnPropertyChanged("Media");
            }
        }

        #endregion

        #region TripService

        private ITripSyncService tripService;

        public ITripSyncService TripService
        {
            get { return tripService; }
            set
            {
                if (object.Equals(tripService, value))
                    return;
                tripService = value;
                OnPropertyChanged("TripService");
            }
        }

        #endregion
        /// <summary>
        /// Public field rather than a notifying property; OpenHomePageMenuCommand uses it to create
        /// a fresh popup view model on each tap.
        /// </summary>
        public IPageLocator PageLocator;

        #region CookieService
        private ICookieStorageService cookieService;

        /// <summary>
        /// Resolved from App.Container in the constructor instead of being passed in as a parameter
        /// like the other services.
        /// </summary>
        public ICookieStorageService CookieService
        {
            get { return cookieService; }
            set
            {
                if (object.Equals(cookieService, value))
                    return;
                cookieService = value;
                OnPropertyChanged("CookieService");
            }
        }
        #endregion

        #region Client

        private IRestClientService restClient;

        /// <summary>
        /// Holds the same IRestClientService instance that the constructor also passes to the base
        /// class.
        /// </summary>
        public IRestClientService RestClient
        {
            get { return restClient; }
            set
            {
                if (object.Equals(restClient, value))
                    return;
                restClient = value;
                OnPropertyChanged("RestClient");
            }
        }
        #endregion

        #region AccountCommand

        private ICommand accountCommand;

        public ICommand AccountCommand
        {
            get { return accountCommand; }
            set
            {
                if (object.Equals(accountCommand, value))
                    return;
                accountCommand = value;
                OnPropertyChanged("AccountCommand");
            }
        }
        #endregion

        #region SearchCommand

        private ICommand searchCommand;

        public ICommand SearchCommand
        {
            get { return searchCommand; }
            set
            {
                if (object.Equals(searchCommand, value))
                    return;
                searchCommand = value;
                OnPropertyChanged("SearchCommand");
            }
        }
        #endregion

        #region NewExpenseCommand

        private ICommand newExpenseCommand;

        public ICommand NewExpenseCommand
        {
            get { return newExpenseCommand; }
            set
            {
                if (object.Equals(newExpenseCommand, value))
                    return;
                newExpenseCommand = value;
                OnPropertyChanged("NewExpenseCommand");
            }
        }
        #endregion

        #region NewReportCommand

        private ICommand newReportCommand;

        public ICommand NewReportCommand
        {
            get { return newReportCommand; }
            set
            {
                if (object.Equals(newReportCommand, value))
                    return;
                newReportCommand = value;
                OnPropertyChanged("NewReportCommand");
            }
        }
        #endregion

        #region NewOCRExpenseCommand

        private ICommand newOCRExpenseCommand;

        public ICommand NewOCRExpenseCommand
        {
            get { return newOCRExpenseCommand; }
            set
            {
                if (object.Equals(newOCRExpenseCommand, value))
                    return;
                newOCRExpenseCommand = value;
                OnPropertyChanged("NewOCRExpenseCommand");
            }
        }
        #endregion

        #region UpcomingTripCommand

        private ICommand upComingeTripCommand;

        public ICommand UpcomingTripCommand
        {
            get => upComingeTripCommand;
            set
            {
                if (object.Equals(upComingeTripCommand, value))
                    return;

                upComingeTripCommand = value;
                OnPropertyChanged("UpcomingTripCommand");
            }
        }

        #endregion

        #region PendingApprovalCommand

        private ICommand pendingApprovalCommand;

        public ICommand PendingApprovalCommand
        {
            get { return pendingApprovalCommand; }
            set
            {
                if (object.Equals(pendingApprovalCommand,value))
                    return;
                pendingApprovalCommand = value;
                OnPropertyChanged("PendingApprovalCommand");
            }
        }
        #endregion

        #region UnsupportedKCRFile

        private ICommand unsupportedKCRCommand;

        public ICommand UnsupportedKCRCommand
        {
            get { return unsupportedKCRCommand; }
            set
            {
                if (object.Equals(unsupportedKCRCommand, value))
                    return;
                unsupportedKCRCommand = value;
                OnPropertyChanged("UnsupportedKCRCommand");
            }
        }

        #endregion

        #region OpenHomePageMenuCommand

        private ICommand openHomePageMenuCommand;

        public ICommand OpenHomePageMenuCommand
        {
            get { return openHomePageMenuCommand; }
            set
            {
                if (object.Equals(openHomePageMenuCommand, value))
                    return;
                openHomePageMenuCommand = value;
                OnPropertyChanged("OpenHomePageMenuCommand");
            }
        }

        #endregion

        #region OpenTripsTabCommand

        private ICommand openTripsTabCommand;

        public ICommand OpenTripsTabCommand
        {
            get { return openTripsTabCommand; }
            set
            {
                if (object.Equals(openTripsTabCommand, value))
                    return;
                openTripsTabCommand = value;
                OnPropertyChanged("OpenTripsTabCommand");
            }
        }

        #endregion

        #region HasTravel

        private bool hasTravel;
        /// <summary>
        /// Copied from HomeViewModelArg in Init; when false, RefreshHomeCommand skips the trip
        /// refresh and leaves tripResult at Ok.
        /// </summary>
        public bool HasTravel
        {
            get => hasTravel;
            set
            {
                if (hasTravel == value)
                    return;
                hasTravel = value;
                OnPropertyChanged("HasTravel");
            }
        }
        #endregion

        #region HasTravelNeo

        private bool hasTravelNeo;
        /// <summary>
        /// True only when the arg enables travel and the stored user also has CanUseNeo; it alone
        /// decides whether BuildQuickOptions adds the new-trip item.
        /// </summary>
        public bool HasTravelNeo
        {
            get => hasTravelNeo;
            set
            {
                if (hasTravelNeo == value)
                    return;
                hasTravelNeo = value;
                OnPropertyChanged("HasTravelNeo");
            }
        }
        #endregion

        #region HasExpense

        private bool hasExpense;
        /// <summary>
        /// Copied from HomeViewModelArg in Init; it gates the expense quick options and the
        /// expense-counter pull in RefreshHomeCommand.
        /// </summary>
        public bool HasExpense
        {
            get => hasExpense;
            set
            {
                if (hasExpense == value)
                    return;
                hasExpense = value;
                OnPropertyChanged("HasExpense");
            }
        }
        #endregion

        #region HasExpenseNeo

        private bool hasExpenseNeo;
        /// <summary>
        /// Taken from the user's CanUseNeoExpense rather than from the arg; BuildQuickOptions uses
        /// it to pick the new-expense command and to decide whether a new-report item is added.
        /// </summary>
        public bool HasExpenseNeo
        {
            get => hasExpenseNeo;
            set
            {
                if (hasExpenseNeo == value)
                    return;
                hasExpenseNeo = value;
                OnPropertyChanged("HasExpenseNeo");
            }
        }
        #endregion

        #region QuickOptions

        private ObservableRangeCollection<MenuItemViewModel> quickOptions;

        /// <summary>
        /// Created empty in the constructor and appended to by BuildQuickOptions, which never
        /// clears it, so each Init call that carries a HomeViewModelArg adds another set of items.
        /// </summary>
        public ObservableRangeCollection<MenuItemViewModel> QuickOptions
        {
            get { return quickOptions; }
            set
            {
                if (object.Equals(quickOptions, value))
                    return;
                quickOptions = value;
                OnPropertyChanged("QuickOptions");
            }
        }
        #endregion

        #region HasUpComingTrip
        private bool hasUpComingTrip;

        public bool HasUpComingTrip
        {
            get => hasUpComingTrip;
            set
            {
                if (hasUpComingTrip == value)
                    return;
                hasUpComingTrip = value;
                OnPropertyChanged("HasUpComingTrip");
            }
        }

        #endregion

        #region HasTripAndExpense
        private bool hasTripAndExpense;
        public bool HasTripAndExpense
        {
            get => hasTripAndExpense;
            set
            {
                if (hasTripAndExpense == value)
                    return;
                hasTripAndExpense = value;
                OnPropertyChanged("HasTripAndExpense");
            }
        }
        #endregion

        #region HasPendingTrip
        private bool hasPendingTrip;

        public bool HasPendingTrip
        {
            get => hasPendingTrip;
            set
            {
                if (hasPendingTrip == value)
                    return;
                hasPendingTrip = value;
                OnPropertyChanged("HasPendingTrip");
            }
        }

        #endregion

        #region HasPendingExpense

        private bool hasPendingExpense;
        public bool HasPendingExpense
        {
            get => hasPendingExpense;
            set
            {
                if (hasPendingExpense == value)
                    return;
                hasPendingExpense = value;
                OnPropertyChanged("HasPendingExpense");
            }
        }
        #endregion

        #region HasNoPendingApproval
        private bool hasNoPendingApproval;

        public bool HasNoPendingApproval
        {
            get => hasNoPendingApproval;
            set
            {
                if (hasNoPendingApproval == value)
                    return;
                hasNoPendingApproval = value;
                OnPropertyChanged("HasNoPendingApproval");
            }
        }

        #endregion

        #region ShouldEnableFAB
        /// <summary>
        /// Starts as true and is only overwritten by HandleFAB with the user's CanUseNeoExpense.
        /// </summary>
        private bool shouldEnableFAB = true;
        public bool ShouldEnableFAB
        {
            get => shouldEnableFAB;
            set
            {
                if (shouldEnableFAB == value)
                    return;
                shouldEnableFAB = value;
                OnPropertyChanged("ShouldEnableFAB");
            }
        }
        #endregion

        #region ShouldDisplayPhoneScanReceiptFrame
        /// <summary>
        /// Derived in HandleFAB from ShouldEnableFAB and two user settings; see HandleFAB for a
        /// worked case.
        /// </summary>
        private bool displayPhoneScanReceiptFrame = true;

        public bool ShouldDisplayPhoneScanReceiptFrame
        {
            get => displayPhoneScanReceiptFrame;
            set 
            { 
                if (displayPhoneScanReceiptFrame == value)
                    return;

                displayPhoneScanReceiptFrame = value;
                OnPropertyChanged("ShouldDisplayPhoneScanReceiptFrame");
            }
        }
        #endregion

        /// <summary>
        /// Resolved from the container in a field initializer, which runs before the constructor
        /// body; Init uses it to tag crash reports with the current user.
        /// </summary>
        ICrashlyticsService crashlyticsService = App.Container.Resolve<ICrashlyticsService>();

        /// <summary>
        /// The first six services go to the base class and the rest are stored here. Commands are
        /// created only after the services are assigned, and they read properties when they run
        /// rather than when they are built.
        /// </summary>
        public HomeViewModel(IBrandingService brandingService,
                            INavigationService navigationService,
                            ISettingsService settingsService,
                            IRestClientService restClientService,
                            IDialogService dialogService,
                            IStatisticsService statisticsService,
                            ISupervisorSyncService supervisorSyncService,
                            IMediaService mediaService,
                            IParserService parserService,
                            ITripSyncService tripSyncService,
                            IPageLocator pageLocator,
                            IExpenseCounterService expenseCounterService)
            : base(brandingService,
                   navigationService,
                   settingsService,
                   restClientService,
                   dialogService,
                   statisticsService)
        {
            // PageLocator is stored first because OpenHomePageMenuCommand needs it whenever it
            // executes.
            PageLocator = pageLocator;
            Media = mediaService;
            Parser = parserService;
            TripService = tripSyncService;
            SupervisorService = supervisorSyncService;
            ExpenseCounterService = expenseCounterService;
            RestClient = restClientService;

            CookieService = App.Container.Resolve<ICookieStorageService>();

            QuickOptions = new ObservableRangeCollection<MenuItemViewModel>();

            // HandleFAB reads Settings.User members, so it is only called here, and on a
            // connection change, when a user is already stored. Without a user, the FAB flags keep
            // their initial true values.
            if (Settings.User != null)
            {
                HandleFAB();
            }

            (Client as INotifyPropertyChanged).PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "IsConnected" && Settings.User != null)
                {
                    HandleFAB();
                }
            };

            // The lock covers only the analytics call and the main-thread dispatch; the awaited
            // modal push runs later on the main thread, after the lock has been released.
            AccountCommand = new Command(() =>
            {
                lock (syncLock)
                {
                    Settings.Analytics.LogEvent("viewAccount MenuOption Tapped");

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = true;

                        await Navigation.PushModalAsync(typeof(AccountViewModel));

                        IsBusy = false;
                    });
                }
            });

            // Bound to the new-trip quick option in BuildQuickOptions, which is why it logs a
            // newTrip event even though it only switches to SearchTab.
            SearchCommand = new Command(() =>
            {
                lock (syncLock)
                {
                    Settings.Analytics.LogEvent("newTrip QuickAction Tapped");

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = true;

                        await Navigation.SwitchTabTo("SearchTab");

                        IsBusy = false;
                    });
                }
            });

            // Users without CanUseNeoExpense get an immediate return with no feedback. Otherwise
            // the expense web view state is set to CreateSimpleLine before MyExpensesTab is
            // selected, so the tab is already in that state when it appears.
            NewExpenseCommand = new Command(async () =>
            {
                if (!Settings.User.CanUseNeoExpense)
                {
                    return;
                }

                lock (syncLock)
                {
                    Settings.Analytics.LogEvent("newExpense QuickAction Tapped");

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = true;

                        App.ChangeExpenseWebViewStateTo(ExpenseWebViewStates.CreateSimpleLine, false);

                        await Navigation.SwitchTabTo("MyExpensesTab");

                        IsBusy = false;
                    });
                }
            });

            // Only a TripModel argument is handled, and any other type is ignored.
            // SelectedUserTrip is set before the NeoWebViewModel is initialised for MyTrips with a
            // back button and pushed modally.
            UpcomingTripCommand = new Command((arg) =>
            {
                if (IsRefreshing) return;

                if (arg is TripModel trip)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        TripService.SelectedUserTrip = trip;

                        NeoWebViewModel nvm = App.Container.Resolve<NeoWebViewModel>();
                        nvm.Init(new NeoWebViewModelArg(showBack: true, neoType: NeoWebType.MyTrips));

                        await Navigation.PushModalAsync(nvm);
                    });
                }
            });

            // A null or non-SupervisionPendingItemModel argument is ignored. When offline, a
            // one-second info toast is shown and nothing is opened.
            PendingApprovalCommand = new Command((arg) =>
            {
                if (arg == null || !(arg is SupervisionPendingItemModel))
                    return;

                if (!Client.IsConnected)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await GARTEDOR.Mobile.Dialogs.Extensions.ShowBannerToast(Resource.MessageBox_NeedInternet_Connection_Retry_Message, TimeSpan.FromSeconds(1), ToastTypes.Info);
                    });

                    return;
                }

                // The lock only serialises the scheduling; IsBusy and the modal push happen inside
                // the main-thread callback.
                lock (syncLock)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = true;

                        // A Trip item opens the travel supervision view. Every other supervision
                        // type falls back to the expense view. The state must be set before
                        // SupervisorViewModel is pushed.
                        App.SupervisionWebViewState = (arg as SupervisionPendingItemModel).Type == SupervisionType.Trip
                            ? SupervisionWebViewStates.Travel : SupervisionWebViewStates.Expense;

                        await Navigation.PushModalAsync(typeof(SupervisorViewModel));

                        IsBusy = false;
                    });
                }
            });

            // Same flow as NewExpenseCommand, but it sets the CreateReport state and logs a
            // newReport event; users without CanUseNeoExpense again get a silent return.
            NewReportCommand = new Command(() =>
            {
                if (!Settings.User.CanUseNeoExpense)
                {
                    return;
                }

                lock (syncLock)
                {
                    Settings.Analytics.LogEvent("newReport QuickAction Tapped");

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = true;

                        App.ChangeExpenseWebViewStateTo(ExpenseWebViewStates.CreateReport, false);

                        await Navigation.SwitchTabTo("MyExpensesTab");

                        IsBusy = false;
                    });
                }
            });

            // Unlike the other two expense commands, a user without CanUseNeoExpense is shown the
            // upgrade alert through UnsupportedKCRCommand. That command is assigned further down
            // in this constructor, but it is already set by the time a tap can run this closure.
            NewOCRExpenseCommand = new Command(() =>
            {
                if (!Settings.User.CanUseNeoExpense)
                {
                    UnsupportedKCRCommand.Execute(null);
                    return;
                }

                lock (syncLock)
                {
                    Settings.Analytics.LogEvent("newExpense CameraIcon Tapped");

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = true;

                        App.ChangeExpenseWebViewStateTo(ExpenseWebViewStates.CreateOCRLine, false);

                        await Navigation.SwitchTabTo("MyExpensesTab");

                        IsBusy = false;
                    });
                }
            });

            // Each tap creates a new popup view model through PageLocator and shows it animated,
            // with no arguments.
            OpenHomePageMenuCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    HomePageMenuPopupViewModel homePageViewModel = PageLocator.CreateViewModel<HomePageMenuPopupViewModel>();

                    await Navigation.ShowPopupAsync(homePageViewModel,
                        isAnimated: true,
                        args: null);
                });
            });

            // Switches straight to MyTripsTab without syncLock or IsBusy.
            OpenTripsTabCommand = new Command(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.SwitchTabTo("MyTripsTab");
                });
            });

            // All three statuses start as Ok, so a service that is skipped counts as a success.
            // For example, with HasTravel true, supervision off and HasExpense true, a trip
            // refresh returning Ok and an expense pull returning any other status leaves
            // supervisionResult at Ok; the result is an Info toast with the generic server error.
            // When all three are Ok, resultType becomes Success but the message stays empty, so no
            // toast appears.
            RefreshHomeCommand = new Command(async () =>
            {
                var tripResult = GARTEDORRestStatus.Ok;
                var supervisionResult = GARTEDORRestStatus.Ok;
                var expenseCounterResult = GARTEDORRestStatus.Ok;

                var message = string.Empty;
                var resultType = ToastTypes.Info;

                try
                {
                    // Set before the early returns below, so the finally block still resets it on
                    // every path.
                    this.IsRefreshing = true;

                    // While the app is already syncing, the command returns with an empty message,
                    // so no toast is shown.
                    if (Settings.AppSyncing)
                        return;

                    if (!Client.IsConnected)
                    {
                        message = Resource.MessageBox_NeedInternet_Connection_Retry_Message;
                        resultType = ToastTypes.Info;
                        return;
                    }

                    // Branding is updated before any data pull, and this happens on every
                    // connected refresh regardless of the feature flags.
                    await Branding?.UpdateBranding();

                    if (HasTravel)
                        tripResult = await TripService?.RefreshData();

                    if (Settings.UserSettings.HasSupervision)
                        supervisionResult = await SupervisorService?.TryPullRequest();

                    if (HasExpense)
                        expenseCounterResult = await ExpenseCounterService?.TryPullRequest();

                    // True only when every status is Ok; it selects Success as the toast type,
                    // while any failure selects Info.
                    var notOk = tripResult == GARTEDORRestStatus.Ok
                        && supervisionResult == GARTEDORRestStatus.Ok
                        && expenseCounterResult == GARTEDORRestStatus.Ok;

                    // Exact negation of the previous flag; when set, the message becomes the
                    // generic server error, otherwise the message stays empty.
                    var gotosomeerrors = tripResult != GARTEDORRestStatus.Ok
                        || supervisionResult != GARTEDORRestStatus.Ok
                        || expenseCounterResult != GARTEDORRestStatus.Ok;

                    resultType = (notOk) ? ToastTypes.Success
                        : ToastTypes.Info;

                    message = (gotosomeerrors) ? Resource.MessageBox_Generic_Server_Error_Message : string.Empty;
                }
                catch (Exception ex)
                {
                    // Any exception from branding or the pulls replaces the outcome with the
                    // generic error shown as an Error toast.
                    App.LogNativeError("HomeViewModel.RefreshHomeCommand", ex);

                    message = Resource.MessageBox_Generic_Server_Error_Message;
                    resultType = ToastTypes.Error;
                }
                finally
                {
                    // An empty message means nothing to report, so the all-Ok and app-syncing
                    // paths end silently; the toast is dispatched to the main thread for display.
                    if (message != string.Empty)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await GARTEDOR.Mobile.Dialogs.Extensions.ShowBannerToast(message, TimeSpan.FromSeconds(1), resultType);
                        });
                    }

                    // Runs on every path, including the early returns and exceptions, which lets
                    // UpcomingTripCommand accept taps again.
                    this.IsRefreshing = false;
                }
            }, () => !IsRefreshing);

            // Shows the upgrade alert; it is used by NewOCRExpenseCommand and as the new-expense
            // item's command when HasExpenseNeo is false.
            UnsupportedKCRCommand = new Command(() =>
            {
                Dialogs.Alert(new AlertConfig { Message = Resource.KCR_Upgrade_InfoMesage });
            });

            // Called last, once every command property has been assigned.
            SubscribeToAppEvents();
        }

        /// <summary>
        /// Requires Settings.User to be non-null. For example, CanUseNeoExpense true, CanUseTravel
        /// false and IsOcrEnabled true enable both flags; if CanUseTravel is true, only the
        /// scan-receipt frame is hidden; if CanUseNeoExpense is false, both become false whatever
        /// the other values are.
        /// </summary>
        private void HandleFAB()
        {
            ShouldEnableFAB = Settings.User.CanUseNeoExpense;
            ShouldDisplayPhoneScanReceiptFrame = ShouldEnableFAB && !Settings.User.CanUseTravel && Settings.UserSettings.IsOcrEnabled;
        }

        /// <summary>
        /// The base Init runs first. A HomeViewModelArg sets the feature flags and builds the quick
        /// options; other argument types only reach the crash-reporting step.
        /// </summary>
        public override void Init(object args)
        {
            base.Init(args);

            if (args != null)
            {
                if (args is HomeViewModelArg arg)
                {
                    // Settings.User is read here without a null check, so a user must already be
                    // stored when a HomeViewModelArg is passed. HasTravelNeo is set before
                    // BuildQuickOptions reads it, because that method decides its first item from
                    // this flag.
                    HasTravelNeo = arg.HasTravel && Settings.User.CanUseNeo;
                    HasTravel = arg.HasTravel;
                    HasExpense = arg.HasExpense;
                    HasExpenseNeo = Settings.User.CanUseNeoExpense;

                    BuildQuickOptions();
                }
            }

            // Tags crash reports with the user id and a display name built as Title, LastName and
            // Firstname separated by single spaces.
            if (Settings.User != null)
            {
                crashlyticsService.SetUserId(Settings.User.Id);
                crashlyticsService.SetCustomKey("User Name", Settings.UserSettings.Title + " " + Settings.UserSettings.LastName + " " + Settings.UserSettings.Firstname);
            }
        }

        /// <summary>
        /// Always returns true and never invokes the callback.
        /// </summary>
        public override bool OnBackButtonPressed(Action callback)
        {
            return true;
        }

        /// <summary>
        /// Items are appended in this order: new trip when HasTravelNeo is set, new expense when
        /// HasExpense is set, and new report when both HasExpense and HasExpenseNeo are set. For
        /// example, HasTravelNeo false, HasExpense true and HasExpenseNeo false yield a single
        /// new-expense item bound to UnsupportedKCRCommand.
        /// </summary>
        void BuildQuickOptions()
        {
            if (HasTravelNeo)
            {
                MenuItemViewModel newTripReport = new MenuItemViewModel(Branding,
                                                                       Navigation,
                                                                       Settings,
                                                                       Client,
                                                                       Dialogs,
                                                                       Stats)
                {
                    Text = Resource.TravelOptions_NewTrip,
                    ImagePath = "QuickActionSearchSvgPath",
                    ItemCommand = SearchCommand
                };

                QuickOptions.Add(newTripReport);
            }

            if (HasExpense)
            {
                var newExpenseReport = new MenuItemViewModel(Branding,
                                                             Navigation,
                                                             Settings,
                                                             Client,
                                                             Dialogs,
                                                             Stats)
                {
                    Text = Resource.ExpenseOptions_NewExpense,
                    ImagePath = "QuickActionNewExpenseSvgPath",
                    ItemCommand = HasExpenseNeo ? NewExpenseCommand : UnsupportedKCRCommand
                };

                QuickOptions.Add(newExpenseReport);

                if (HasExpenseNeo)
                {
                    // Added only for Neo-expense users, directly after the new-expense item.
                    var newExpenseReportPage = new MenuItemViewModel (Branding,
                                                                      Navigation,
                                                                      Settings,
                                                                      Client,
                                                                      Dialogs,
                                                                      Stats)
                    {
                        Text = Resource.ExpenseOptions_NewReport,
                        ImagePath = "QuickActioNewReportSvgPath",
                        ItemCommand = NewReportCommand
                    };

                    QuickOptions.Add(newExpenseReportPage);
                }
            }
        }
    }
}
