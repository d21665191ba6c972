using System;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Services;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// Approvals page: the portal's list of trips or expense reports to supervise, chosen by
    /// App.SupervisionWebViewState, shown modally with a back button.
    /// </summary>
    public class SupervisorViewModel : NeoWebViewModel
    {
        public SupervisorViewModel(IBrandingService brandingService,
                                   INavigationService navigationService,
                                   ISettingsService settingsService,
                                   IRestClientService restClientService,
                                   IDialogService dialogService,
                                   IStatisticsService statisticsService,
                                   ICookieStorageService cookieStorageService,
                                   IMediaService mediaService,
                                   ITripSyncService tripSyncService,
                                   IFileSystem fileSystem,
                                   IPageLocator pageLocator)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService, cookieStorageService, mediaService, tripSyncService, fileSystem, pageLocator)
        {
            ShowModalBack = true;
            // The Supervisor web type loads whatever TargetUri holds, so it is set before Init.
            TargetUri = new Uri((App.SupervisionWebViewState == SupervisionWebViewStates.Travel
                ? Settings.User.TripsToSupervise
                : Settings.User.ExpenseReportsToSupervise).GetUrlWithoutOldNavbar());
            Init(new NeoWebViewModelArg(true, NeoWebType.Supervisor));
        }
    }
}
