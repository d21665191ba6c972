/*
 * View model for a modally shown document screen. Its only behaviour is DoneCommand, which closes
 * the modal with animation.
 */
using GARTEDOR.Mobile.Services;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class NeoDocumentViewModel : ViewModel
    {
        private ICommand _doneCommand;

        public ICommand DoneCommand
        {
            get => _doneCommand;
            set
            {
                if (Equals(_doneCommand, value)) return;

                _doneCommand = value;
                OnPropertyChanged(nameof(DoneCommand));
            }
        }

        public NeoDocumentViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService) : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            DoneCommand = new Command(() => {
                // The pop is dispatched to the main thread, so the command can be executed from
                // any thread. Execute returns before the modal has closed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync(true);
                });
            });
        }
    }
}
