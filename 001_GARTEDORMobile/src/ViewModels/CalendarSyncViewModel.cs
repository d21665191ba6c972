using GARTEDOR.Mobile.Services;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// Calendar part of the settings page: the device calendars to sync (CalendarSync.Items, each
    /// with its switch) and the sync progress.
    /// </summary>
    public class CalendarSyncViewModel : ViewModel
    {
        public ICalendarSyncService CalendarSync { get; }

        public CalendarSyncViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService,
            IStatisticsService statisticsService, ICalendarSyncService calendarSyncService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            CalendarSync = calendarSyncService;
        }

        /// <summary>
        /// Asks for calendar permission and lists the device calendars, only for users who have
        /// the calendar option (the settings page's HasCalendar).
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();
            if (Settings.User?.CanUseNeoExpense ?? false)
                await CalendarSync.Init();
        }
    }
}
