/*
 * Backs the popup shown after a wrong PIN, offering a single try-again action. The command closes
 * the popup and, once the close completes, broadcasts a "TryAgain" message through MessagingCenter
 * with this view model as sender. The retry itself is left to whatever code subscribes to that
 * message.
 */
using System.Windows.Input;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class InvalidPinPopupViewModel : PopupViewModel
    {
        private ICommand tryAgainCommand;
        public ICommand TryAgainCommand
        {
            get => tryAgainCommand;
            set
            {
                if (Equals(tryAgainCommand, value))
                {
                    return;
                }

                tryAgainCommand = value;
                OnPropertyChanged(nameof(TryAgainCommand));
            }
        }

        public InvalidPinPopupViewModel(IBrandingService brandingService,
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
            // Subscribers must register for sender type InvalidPinPopupViewModel and the exact
            // string "TryAgain". The close is awaited first, so the retry starts with the popup
            // already dismissed.
            TryAgainCommand = new Command(async () =>
            {
                await navigationService.ClosePopupAsync(this, true);

                MessagingCenter.Send(this, "TryAgain");
            });
        }
    }
}
