/*
 * Runs the account sync screen shown at startup. It pulls trip, supervision, expense counter and
 * branding data in parallel, then either moves to the main page or sets a SyncState that the view
 * shows as loading, failed or no connection. OnAppearing and Retry call TrySync directly and then
 * HandleNavigation. StartSync wraps TrySync with the Settings.AppSyncing flag and is driven by the
 * timer and the sync request message. While the onboarding tour is open, navigation and the
 * maintenance check are held back, and canNavigate lets the tour's close command finish them.
 */
namespace GARTEDOR.Mobile.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.Dynamic;
	using System.Reactive.Linq;
	using System.Reactive.Threading.Tasks;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Dialogs;
	using GARTEDOR.Mobile.Core;
	using GARTEDOR.Mobile.Services;
	using Models;
	using Models.Args;
	using Polly;
	using Refit;
	using Xamarin.Forms;

	public class AccountSyncViewModel : ViewModel
	{

		/// <summary>
		/// Gates StartSync only; OnAppearing and Retry call TrySync directly and ignore it. Cleared
		/// on suspend and by Dispose, set again on resume.
		/// </summary>
		private bool canPerformSync = true;
		private OnboardingViewModel onboardingVM;
		/// <summary>
		/// Holds the last value passed to HandleNavigation, so it stays false until a successful
		/// sync has asked to navigate.
		/// </summary>
		private bool canNavigate;
		private TimeSpan refreshInterval = TimeSpan.FromMinutes(30);
		/// <summary>
		/// Built in the constructor but started only when the sync request message arrives; each
		/// tick calls StartSync without awaiting it.
		/// </summary>
		public Timer generalSyncTimer;
		private PropertyChangedEventHandler clientChanged;
		/// <summary>
		/// One item per data source that decides SyncOK; branding has none, so its outcome never
		/// affects SyncOK. Items are reused across syncs and never reset.
		/// </summary>
		private SyncItem tripSyncItem;
		private SyncItem supervisionSyncItem;
		private SyncItem expenseCounterSyncItem;
		private bool syncOK;
		private DateTime lastSyncDate;
		private ISupervisorSyncService supervision;
		private IExpenseCounterService expenseCounter;
		private ITripSyncService tripService;
		private IRestClientService restClient;
		private ICommand retryCommand;
		private bool isRetrying;
		private AccountSyncState syncState;

		public OnboardingViewModel OnboardingVM
		{
			get => onboardingVM;

			set
			{
				if (object.Equals( onboardingVM, value ))
				{
					return;
				}

				onboardingVM = value;
				OnPropertyChanged( "OnboardingVM" );
			}
		}

		public bool SyncOK
		{
			get => syncOK;

			set
			{
				if (syncOK == value)
				{
					return;
				}

				syncOK = value;
				OnPropertyChanged( "SyncOK" );
			}
		}

		public DateTime LastSyncDate
		{
			get => lastSyncDate;

			set
			{
				if (DateTime.Equals( lastSyncDate, value ))
				{
					return;
				}

				lastSyncDate = value;
				// IsSyncRecent reads Settings.LastAppSyncDate, which TrySync writes just before
				// setting this property, so raising it here refreshes its binding.
				OnPropertyChanged( "IsSyncRecent" );
				OnPropertyChanged( "LastSyncDate" );
			}
		}

		/// <summary>
		/// True while the last recorded sync is at most 2 minutes old: a sync at 10:00 reads true
		/// until 10:02. Nothing raises it as time passes, so a bound view only updates when
		/// LastSyncDate changes.
		/// </summary>
		public bool IsSyncRecent => (DateTime.Now - Settings.LastAppSyncDate).TotalMinutes <= TimeSpan.FromMinutes( 2 ).TotalMinutes;

		public ISupervisorSyncService Supervision
		{
			get => supervision;

			set
			{
				if (object.Equals( supervision, value ))
				{
					return;
				}

				supervision = value;
				OnPropertyChanged( "Supervision" );
			}
		}

		public IExpenseCounterService ExpenseCounter
		{
			get => expenseCounter;

			set
			{
				if (object.Equals( expenseCounter, value ))
				{
					return;
				}

				expenseCounter = value;
				OnPropertyChanged( "ExpenseCounter" );
			}
		}

		public ITripSyncService TripService
		{
			get => tripService;

			set
			{
				if (object.Equals( tripService, value ))
				{
					return;
				}

				tripService = value;
				OnPropertyChanged( "TripService" );
			}
		}

		private IRestClientService client
		{
			get => restClient;

			set
			{
				if (object.Equals( restClient, value ))
				{
					return;
				}

				restClient = value;
				OnPropertyChanged( "client" );
			}
		}

		/// <summary>
		/// IsLoadingDetails, HasFailedLoadingDetails and HasNoConnection each test one SyncState
		/// value, so at most one of them is true at a time.
		/// </summary>
		public bool IsLoadingDetails
		{
			get
			{
				if (SyncState == AccountSyncState.NoConnection)
				{
					return false;
				}

				return SyncState == AccountSyncState.ConfigLoading;
			}
		}

		public bool HasFailedLoadingDetails
		{
			get
			{
				if (SyncState == AccountSyncState.NoConnection)
				{
					return false;
				}

				return SyncState == AccountSyncState.ConfigLoadingFailed;
			}
		}

		public bool HasNoConnection => SyncState == AccountSyncState.NoConnection;
		public ICommand RetryCommand
		{
			get => retryCommand;

			set
			{
				if (object.Equals( retryCommand, value ))
				{
					return;
				}

				retryCommand = value;
				OnPropertyChanged( "RetryCommand" );
			}
		}

		public bool IsRetrying
		{
			get => isRetrying;

			set
			{
				if (isRetrying == value)
				{
					return;
				}

				isRetrying = value;
				OnPropertyChanged( "IsRetrying" );
			}
		}

		public AccountSyncState SyncState
		{
			get => syncState;

			set
			{
				if (syncState == value)
				{
					return;
				}

				// The derived flags are raised together with SyncState so that bindings on any of
				// them refresh.
				syncState = value;
				OnPropertyChanged( "IsLoadingDetails" );
				OnPropertyChanged( "HasFailedLoadingDetails" );
				OnPropertyChanged( "HasNoConnection" );
				OnPropertyChanged( "SyncState" );
			}
		}

		public AccountSyncViewModel(
			IBrandingService brandingService,
			INavigationService navigationService,
			ISettingsService settingsService,
			IRestClientService restClientService,
			IDialogService dialogService,
			IStatisticsService statisticsService,
			ISupervisorSyncService supervisorSyncService,
			IExpenseCounterService expenseCounterService,
			ITripSyncService tripSyncService,
			OnboardingViewModel onboardingVM
		) : base( brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService )
		{
			Supervision = supervisorSyncService;
			ExpenseCounter = expenseCounterService;
			TripService = tripSyncService;

			client = restClientService;

			OnboardingVM = onboardingVM;
			OnboardingVM.BuildOnboarding();
			OnboardingVM.CloseOnboardingCommand = new Command( async () =>
			{
				OnboardingVM.ShowOnboarding = false;
				// Reuses the last value of canNavigate. Closing the tour navigates, and runs the
				// maintenance check it held back, only if a sync already succeeded and called
				// HandleNavigation with its default of true; a sync still running checks itself.
				await HandleNavigation( canNavigate );
				if (canNavigate)
				{
					await client.CheckPlannedMaintenanceAsync();
				}
			} );

			tripSyncItem = new SyncItem();
			supervisionSyncItem = new SyncItem();
			expenseCounterSyncItem = new SyncItem();

			// Like every SyncState change in this class, this one is queued onto the main thread
			// because the view binds to it.
			Device.BeginInvokeOnMainThread( () => { SyncState = AccountSyncState.ConfigLoading; } );
			RetryCommand = new Command( async () =>
			{
				await Retry();
			}, () => !IsRetrying );

			generalSyncTimer = new Timer( refreshInterval, () =>
			{
				StartSync();
			} );

			// The handler is kept in clientChanged so that Dispose can detach the same delegate.
			// Only a lost connection changes the state; when the connection comes back,
			// NoConnection stays until a retry succeeds.
			Client.PropertyChanged += clientChanged = (sender, e) =>
			{
				//monitor connectivity stream, in case of no connection, simply show no connection indicator page
				if (e.PropertyName == "IsConnected" && !Client.IsConnected)
				{
					Device.BeginInvokeOnMainThread( () => { SyncState = AccountSyncState.NoConnection; } );
				}
			};

			SubscribeToAppEvents();
		}

		/// <summary>
		/// Returns at once while the app is suspended or after Dispose. AppSyncing stays true for
		/// the whole pull and is cleared in finally even if TrySync throws.
		/// </summary>
		private async Task StartSync()
		{
			if (!canPerformSync)
			{
				return;
			}

			try
			{
				Settings.AppSyncing = true;
				await TrySync();
			}
			finally
			{
				Settings.AppSyncing = false;
			}
		}

		/// <summary>
		/// After the sync, warns when the authentication factor expires within 3 days. The message
		/// gets the fractional TotalDays, so 2.5 days left is shown as 2.5; an already expired
		/// factor gives a negative value and also triggers the warning.
		/// </summary>
		public async Task GetStartupData()
		{
			await StartSync();

			var remainingDays = Settings.UserSettings.AuthenticationFactorExpirationDate - DateTime.Now;
			if (remainingDays.TotalDays <= 3)
			{
				Device.BeginInvokeOnMainThread( () => { Dialogs.Alert( string.Format( Resources.Resource.Message_ActivationAboutToExpire, remainingDays.TotalDays ) ); } );
			}
		}

		/// <summary>
		/// Because this override is async void, its caller does not wait for the sync to finish.
		/// </summary>
		public async override void OnAppearing()
		{
			base.OnAppearing();

			bool hasSynced = await TrySync();
			if (hasSynced)
			{
				await HandleNavigation();
			}
			else
			{
				// A failure counts as no connection when any of the three items reports
				// NoConnection. Items skipped in this sync keep their status from an earlier one.
				if (tripSyncItem.Status == GARTEDORRestStatus.NoConnection ||
					supervisionSyncItem.Status == GARTEDORRestStatus.NoConnection || expenseCounterSyncItem.Status == GARTEDORRestStatus.NoConnection)
				{
					Device.BeginInvokeOnMainThread( () => { SyncState = AccountSyncState.NoConnection; } );
				}
				else
				{
					Device.BeginInvokeOnMainThread( () => { SyncState = AccountSyncState.ConfigLoadingFailed; } );
				}
			}
		}

		/// <summary>
		/// Returns without navigating while the tour is shown. Otherwise it posts the work to the
		/// main thread: it marks Settings.SyncState as ConfigLoaded, replaces the main page and
		/// then sends the initial-load message. The returned Task completes before that posted work
		/// runs.
		/// </summary>
		private async Task HandleNavigation(bool navigate = true)
		{
			canNavigate = navigate;
			if (OnboardingVM.ShowOnboarding || !canNavigate)
			{
				return;
			}

			Device.BeginInvokeOnMainThread( async () =>
			{
				Settings.SyncState = AccountSyncState.ConfigLoaded;
				await Navigation.SetMainPage( typeof( MainNavigationViewModel ), true );
				MessagingCenter.Send( this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE", new MainViewModelArg( true ) );
			} );
		}

		/// <summary>
		/// Without a connection it only alerts and shows NoConnection. With a connection it syncs
		/// again only from ConfigLoadingFailed or NoConnection; in any other state it does nothing
		/// but toggle the busy flags.
		/// </summary>
		private async Task Retry()
		{
			IsBusy = true;
			IsRetrying = true;
			if (!Client.IsConnected)
			{
				Device.BeginInvokeOnMainThread( () => { SyncState = AccountSyncState.NoConnection; } );
				Dialogs.Alert( new AlertConfig() { Message = Resources.Resource.MessageBox_Internet_Connection_Needed_Message } );
			}
			else
			{
				switch (SyncState)
				{
					case AccountSyncState.ConfigLoadingFailed:
					case AccountSyncState.NoConnection:
						Device.BeginInvokeOnMainThread( () => { SyncState = AccountSyncState.ConfigLoading; } );
						bool hasSynced = await TrySync();
						if (hasSynced)
						{
							await HandleNavigation();
						}
						else
						{
							Device.BeginInvokeOnMainThread( () => { SyncState = AccountSyncState.ConfigLoadingFailed; } );
						}

						break;
				}
			}

			IsBusy = false;
			IsRetrying = false;
		}

		/// <summary>
		/// A token flagged as invalid is renewed before any pull starts. The four pulls then start
		/// together on the thread pool, and awaiting the merged sequence waits until all four have
		/// completed.
		/// </summary>
		private async Task<bool> TrySync()
		{
			if (client.IsTokenInvalid)
			{
				await client.Authenticate();
			}

			var getTrips = Task.Run( async () => await TryGetSuperVision() ).ToObservable();
			var getSupervision = Task.Run( async () => await TryGetTrips() ).ToObservable();
			var getBranding = Task.Run( async () => await TryGetBranding() ).ToObservable();
			var getExpenseCounter = Task.Run( async () => await TryGetExpenseCounter() ).ToObservable();
			await getTrips.Merge( getSupervision ).Merge( getBranding ).Merge( getExpenseCounter );

			// Example: trips return Ok, supervision is skipped and keeps its default true, and the
			// expense counter returns NoConnection; SyncOK is then false, and no date or
			// maintenance check is recorded.
			SyncOK = tripSyncItem.IsSyncOk && supervisionSyncItem.IsSyncOk && expenseCounterSyncItem.IsSyncOk;
			if (SyncOK)
			{
				Settings.LastAppSyncDate = DateTime.Now;

				LastSyncDate = Settings.LastAppSyncDate;

				// While the tour is open, the close command runs this check instead.
				if (!OnboardingVM.ShowOnboarding)
				{
					await client.CheckPlannedMaintenanceAsync();
				}
			}

			return SyncOK;
		}

		private async Task TryGetTrips()
		{
			// Users with neither permission skip this pull, and tripSyncItem keeps its default or
			// its earlier result.
			if (!Settings.User.CanUseNeo && !Settings.User.CanUseTravel)
			{
				return;
			}

			var status = await TripService.TryPullRequest();
			// IsUpdated is set whatever the returned status is.
			TripService.IsUpdated = true;
			tripSyncItem.Status = status;
			tripSyncItem.IsSyncOk = (status == GARTEDORRestStatus.Ok);
		}

		private async Task TryGetSuperVision()
		{
			// Skipped without supervision rights, and the item keeps its previous values.
			if (!Settings.UserSettings.HasSupervision)
			{
				return;
			}

			var status = await Supervision.TryPullRequest();
			Supervision.IsUpdated = true;
			supervisionSyncItem.Status = status;
			supervisionSyncItem.IsSyncOk = (status == GARTEDORRestStatus.Ok);
		}

		private async Task TryGetExpenseCounter()
		{
			// Skipped without expense rights; the item's earlier IsSyncOk still counts toward
			// SyncOK.
			if (!Settings.User.CanUseExpense)
			{
				return;
			}

			var status = await ExpenseCounter.TryPullRequest();
			ExpenseCounter.IsUpdated = true;
			expenseCounterSyncItem.Status = status;
			expenseCounterSyncItem.IsSyncOk = (status == GARTEDORRestStatus.Ok);
		}

		private async Task TryGetBranding()
		{
			await Branding.UpdateBranding();
		}

		public override void Dispose()
		{
			// Cleared before the timer stops, so any StartSync that runs after this point returns
			// at once.
			canPerformSync = false;
			generalSyncTimer?.Stop();
			Client.PropertyChanged -= clientChanged;
			UnsubscribeFromAppEvents();
			base.Dispose();
		}

		public override void SubscribeToAppEvents()
		{
			// Unsubscribing first keeps repeated calls from registering the handlers twice.
			UnsubscribeFromAppEvents();

			MessagingCenter.Subscribe<App>( this, "MSG_APP_SUSPENDING", (a) => { canPerformSync = false; } );
			MessagingCenter.Subscribe<App>( this, "MSG_APP_RESUMING", (a) => { canPerformSync = true; } );
			MessagingCenter.Subscribe<MainNavigationViewModel, MainViewModelArg>( this, "MSG_APP_NEEDS_TO_PERFORM_SYNC", (mainVM, mainVMarg) =>
			{
				generalSyncTimer?.Start();
				// When the initial data is not marked as loaded yet, a sync also starts right away
				// on the thread pool instead of waiting for the first timer tick.
				if (!mainVMarg.InitialDataLoaded)
				{
					Task.Run( async () => await StartSync() );
				}
			} );
		}

		public override void UnsubscribeFromAppEvents()
		{
			MessagingCenter.Unsubscribe<MainNavigationViewModel, MainViewModelArg>( this, "MSG_APP_NEEDS_TO_PERFORM_SYNC" );
			MessagingCenter.Unsubscribe<App>( this, "MSG_APP_SUSPENDING" );
			MessagingCenter.Unsubscribe<App>( this, "MSG_APP_RESUMING" );
		}
	}

	/// <summary>
	/// IsSyncOk starts true, so a data source skipped because the user lacks the right counts as a
	/// success in SyncOK.
	/// </summary>
	public class SyncItem
	{
		public GARTEDORRestStatus Status { get; set; }
		public bool IsSyncOk { get; set; } = true;
	}
}
