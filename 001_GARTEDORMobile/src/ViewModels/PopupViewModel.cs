/*
 * Base for the app's popups, extending HomeViewModel with an animated close command and
 * back-button handling. The demat hint and home menu popups reuse ClosePopupAnimatedCommand for
 * their cancel and close actions.
 */
using System.Windows.Input;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class PopupViewModel : HomeViewModel
    {
        public ICommand ClosePopupAnimatedCommand { get; }

        public PopupViewModel(IBrandingService brandingService,
                                    INavigationService navigationService,
                                    ISettingsService settingsService,
                                    IRestClientService restClientService,
                                    IDialogService dialogService,
                                    IStatisticsService statisticsService,
                                    ISupervisorSyncService supervisorSyncService,
                                    IMediaService mediaService,
                                    IParserService parserService,
                                    ITripSyncService tripSyncService,
                                    Core.IPageLocator pageLocator,
                                    IExpenseCounterService expenseCounterService
            )
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService, supervisorSyncService, mediaService, parserService, tripSyncService, pageLocator, expenseCounterService)
        {
            // The close task is not awaited, so Execute returns before the popup has finished
            // closing.
            ClosePopupAnimatedCommand = new Command(() =>
            {
                navigationService.ClosePopupAsync(this, true);
            });
        }

        /// <summary>
        /// Prevents the back button from executing the callback.
        /// </summary>
        public override bool OnBackButtonPressed(System.Action callback)
        {
            // The back button closes the popup through the same animated command and never calls
            // the supplied callback.
            ClosePopupAnimatedCommand?.Execute(null);

            return false;
        }
    }
}
