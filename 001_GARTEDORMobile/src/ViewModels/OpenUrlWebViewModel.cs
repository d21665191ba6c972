/*
 * A web view model for opening a URL that adds no state of its own. It passes its services to
 * NeoWebViewModel and changes only how the back button is handled.
 */
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;

namespace GARTEDOR.Mobile.ViewModels
{
    public class OpenUrlWebViewModel : NeoWebViewModel
    {
        public OpenUrlWebViewModel(IBrandingService brandingService
                                   , INavigationService navigationService
                                   , ISettingsService settingsService
                                   , IRestClientService restClientService
                                   , IDialogService dialogService
                                   , IStatisticsService statisticsService
                                   , ICookieStorageService cookieStorageService
                                   , IMediaService mediaPickerService
                                   , ITripSyncService tripSyncService
                                   , IFileSystem fileSystem
                                   , IPageLocator pageLocator) : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService, cookieStorageService, mediaPickerService, tripSyncService, fileSystem, pageLocator)
        {
        }

        /// <summary>
        /// Prevents the back button from executing the callback.
        /// </summary>
        public override bool OnBackButtonPressed(System.Action callback)
        {
            // The callback is never invoked and the result is always false. PopupViewModel also
            // returns false, but it closes itself first; this class does nothing else.
            return false;
        }
    }
}
