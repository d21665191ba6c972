/*
 * Builds the main screen's bottom tabs from the signed-in user's feature flags and forwards the
 * first "initial load complete" message to the app as a sync request. The constructor subscribes
 * to that message from three sender types. The first one to arrive calls ScheduleWebRequest, which
 * sends MSG_APP_NEEDS_TO_PERFORM_SYNC and then drops all three subscriptions, so later senders are
 * ignored until SubscribeToAppEvents runs again. OnStart calls GenerateMenu, which fills Tabs and
 * Items and may show a welcome toast.
 */
using Autofac;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// View model behind the main navigation shell; Tabs is what the tab bar binds to, while
    /// MoreItems is only exposed and never filled here.
    /// </summary>
    public class MainNavigationViewModel : ViewModel
    {
        /// <summary>
        /// Created up front so bindings never see null; GenerateMenu clears and refills this
        /// instance rather than replacing it.
        /// </summary>
        ObservableRangeCollection<MenuItemViewModel> tabs = new ObservableRangeCollection<MenuItemViewModel>();
        public ObservableRangeCollection<MenuItemViewModel> Tabs
        {
            get
            {
                return tabs;
            }
            set
            {
                // Skips the change notification when the same reference is assigned, so bound
                // views do not rebuild needlessly.
                if (object.Equals(tabs, value))
                {
                    return;
                }
                tabs = value;
                OnPropertyChanged(nameof(Tabs));
            }
        }

        ObservableRangeCollection<MenuItemViewModel> moreItems = new ObservableRangeCollection<MenuItemViewModel>();
        public ObservableRangeCollection<MenuItemViewModel> MoreItems
        {
            get
            {
                return moreItems;
            }
            set
            {
                if (object.Equals(moreItems, value))
                {
                    return;
                }
                moreItems = value;
                OnPropertyChanged(nameof(MoreItems));
            }
        }

        /// <summary>
        /// Plain list with no per-item notifications; GenerateMenu replaces it as a whole so
        /// bindings get one Items change.
        /// </summary>
        List<MenuItemViewModel> items = new List<MenuItemViewModel>();
        public List<MenuItemViewModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                if (object.Equals(items, value))
                {
                    return;
                }
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

		ISupervisorSyncService supervision;
		public ISupervisorSyncService Supervision
		{
			get
			{
				return supervision;
			}
			set
			{
				if (object.Equals(supervision, value))
				{
					return;
				}
				supervision = value;
				OnPropertyChanged(nameof(Supervision));
			}
		}

        ITripSyncService tripService;
        public ITripSyncService TripService
        {
            get
            {
                return tripService;
            }
            set
            {
                if (object.Equals(tripService, value))
                {
                    return;
                }
                tripService = value;
                OnPropertyChanged(nameof(TripService));
            }
        }

        /// <summary>
        /// Subscribing here means the sync forwarding is active from construction, before OnStart
        /// builds the menu.
        /// </summary>
        public MainNavigationViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService, ISupervisorSyncService supervisorSyncService, ITripSyncService tripSyncService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            // Assigning through the property raises a Tabs change for a fresh, empty collection.
            Tabs = new ObservableRangeCollection<MenuItemViewModel>();
            Supervision = supervisorSyncService;
            TripService = tripSyncService;

            SubscribeToAppEvents();

        }

        /// <summary>
        /// All three subscriptions use the same message name and handler, so whichever sender
        /// finishes its initial load first triggers the sync.
        /// </summary>
        public override void SubscribeToAppEvents()
        {
            // Clears earlier registrations first so calling this twice does not register the
            // handlers twice and send duplicate sync requests.
            UnsubscribeFromAppEvents();
            MessagingCenter.Subscribe<CalendarSyncViewModel, MainViewModelArg>(this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE", (vm, vmArg) =>
            {
                ScheduleWebRequest(vmArg);
            });

            MessagingCenter.Subscribe<AccountSyncViewModel, MainViewModelArg>(this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE", (vm, vmArg) =>
            {
                ScheduleWebRequest(vmArg);
            });
            MessagingCenter.Subscribe<AppLogicViewModel, MainViewModelArg>(this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE", (vm, vmArg) =>
            {
                ScheduleWebRequest(vmArg);
            });

		}

        /// <summary>
        /// Removes the three registrations for this instance; it is called on dispose and also
        /// right after the first message is handled.
        /// </summary>
        public override void UnsubscribeFromAppEvents()
        {
			MessagingCenter.Unsubscribe<CalendarSyncViewModel, MainViewModelArg>(this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE");
			MessagingCenter.Unsubscribe<AccountSyncViewModel, MainViewModelArg>(this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE");
			MessagingCenter.Unsubscribe<AppLogicViewModel, MainViewModelArg>(this, "MSG_NOTIFY_INITIAL_LOAD_COMPLETE");
		}

        public override void Dispose()
        {
            // Unsubscribes before base disposal so MessagingCenter no longer calls handlers on a
            // disposed view model.
            UnsubscribeFromAppEvents();
            base.Dispose();
        }

        protected override void OnStart()
        {
            App.Logger.Debug(nameof(MainNavigationViewModel) + "." + nameof(OnStart), "");
            base.OnStart();
            // The menu is rebuilt on every start, so any change in the user's flags shows up the
            // next time the view model starts.
            GenerateMenu();
        }

        /// <summary>
        /// Tab order is Home, then Search and My Trips for travel users, then My Expenses. For
        /// example, CanUseNeo alone gives Home, Search, My Trips, while CanUseTravel with
        /// CanUseExpense but no Neo flags gives Home and My Trips.
        /// </summary>
        private void GenerateMenu()
        {
            // With no user settings there are no flags to read, so the existing tabs are left as
            // they are.
            if (Settings.UserSettings == null)
            {
                return;
            }
            App.Logger.Debug(nameof(MainNavigationViewModel) + "." + nameof(GenerateMenu), "");

            var locator = App.Container.Resolve<IPageLocator>();

            var bottomTabItems = new List<MenuItemViewModel>();

            // Either the Neo flag or the Travel flag unlocks the travel tabs.
            var canUseTravel = Settings.User.CanUseNeo || Settings.User.CanUseTravel;
            // Either expense flag makes canUseExpense true, and the pair is passed to the home
            // screen, but the expense tab itself needs CanUseNeoExpense.
            var canUseExpense = Settings.User.CanUseExpense || Settings.User.CanUseNeoExpense;

            // Home is always the first tab and is built directly from this view model's services
            // rather than through the page locator.
            var home = new MenuItemViewModel(Branding, Navigation, Settings, Client, Dialogs, Stats)
            {
                ViewModelType = typeof(HomeViewModel),
                ViewModelParameters = new HomeViewModelArg(canUseTravel, canUseExpense),
                ViewTitle = Resource.Home_ViewTitle,
                Text = Resource.Tab_Home,
                TabName = "HomeTab",
                Image = TabImageResources.Home,
            };
            bottomTabItems.Add(home);

            if (canUseTravel)
            {
                if (Settings.User.CanUseNeo)
                {
                    // Search is an online item that opens the Neo web view in booking mode and is
                    // added only for Neo users.
                    var search = locator.CreateViewModel<OnlineMenuItemViewModel>();
                    search.ViewModelType = typeof(NeoWebViewModel);
                    search.ViewModelParameters = new NeoWebViewModelArg(false, neoType: NeoWebType.Booking);
                    search.Text = Resource.Tab_Search;
                    search.TabName = "SearchTab";
                    search.Image = TabImageResources.Search;
                    bottomTabItems.Add(search);
                }

                // My Trips appears for any travel user, whether the access comes from Neo or
                // Travel.
                var myTrips = locator.CreateViewModel<MenuItemViewModel>();
                myTrips.ViewModelType = typeof(MyTripsViewModel);
                myTrips.ViewTitle = Resource.MyTrips_ViewTitle;
                myTrips.Text = Resource.Tab_MyTrips;
                myTrips.TabName = "MyTripsTab";
                myTrips.Image = TabImageResources.MyTrips;
                bottomTabItems.Add(myTrips);
            }

            if (canUseExpense)
			{
                if (Settings.User.CanUseNeoExpense)
				{
                    // Expenses opens the same kind of Neo web view in expense mode.
                    var expenses = locator.CreateViewModel<OnlineMenuItemViewModel>();
                    expenses.ViewModelType = typeof(ExpenseNeoWebViewModel);
                    expenses.ViewModelParameters = new NeoWebViewModelArg(false, neoType: NeoWebType.Expense);
                    expenses.Text = Resource.Tab_MyExpenses;
                    expenses.TabName = "MyExpensesTab";
                    expenses.Image = TabImageResources.ExpenseBox;
                    bottomTabItems.Add(expenses);
                }
			}           
            // Items receives the same list instance that fills Tabs below.
            Items = bottomTabItems.Any() ? bottomTabItems : null;

			Tabs.Clear();
			// Adds the whole list in one range call instead of adding items one by one.
			Tabs.AddRange(bottomTabItems, NotifyCollectionChangedAction.Add);

			// The toast is shown on the main thread; a null welcome message is shown as an empty
			// string, and the toast lasts three seconds.
			if (Settings.ShowWelcomeMessage)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await GARTEDOR.Mobile.Dialogs.Extensions.ShowBannerToast(Settings.UserSettings.WelcomeMessage ?? string.Empty, TimeSpan.FromSeconds(3), GARTEDOR.Mobile.Dialogs.ToastTypes.Success);
				});
			}
        }

        /// <summary>
        /// Sends the argument from the first finished loader on as the sync request, then
        /// unsubscribes so the sync is asked for only once per subscription.
        /// </summary>
        private void ScheduleWebRequest(MainViewModelArg mainVMArg)
        {
            MessagingCenter.Send(this, "MSG_APP_NEEDS_TO_PERFORM_SYNC", mainVMArg);
            UnsubscribeFromAppEvents();
        }
    }
}
