/*
 * A menu item whose enabled state follows Client.IsConnected. The constructor subscribes to
 * Client's property changes and forwards an IsConnected change as an IsEnabled change, so bindings
 * re-read the flag.
 */
using System.ComponentModel;
using GARTEDOR.Mobile.Services;

namespace GARTEDOR.Mobile.ViewModels
{
    public class OnlineMenuItemViewModel : MenuItemViewModel
    {
        public override bool IsEnabled
        {
            get => Client.IsConnected;
        }

        public OnlineMenuItemViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            Client.PropertyChanged += ClientPropertyChanged;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Removes the handler so Client's event no longer references this item after disposal.
            Client.PropertyChanged -= ClientPropertyChanged;
        }

        protected void ClientPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Client.IsConnected))
            {
                OnPropertyChanged(nameof(IsEnabled));
            }
        }
    }
}
