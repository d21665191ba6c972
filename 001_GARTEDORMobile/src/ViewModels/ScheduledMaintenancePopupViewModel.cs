/*
 * Backs the scheduled-maintenance notice popup. The opener sets the message text and the
 * BackOfficeNotification it came from, and DoNotRemindChecked records the user's choice. When the
 * box is ticked, closing first sends a hide request for that notification through the REST client
 * and then dismisses the popup. When it is not ticked, the popup is simply dismissed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    /// <summary>
    /// Suppresses, for the whole class, the analyzer rule that asks for members to be marked
    /// static.
    /// </summary>
    [SuppressMessage("Performance", "CA1822:Mark members as static")]
    public class ScheduledMaintenancePopupViewModel : PopupViewModel
    {
        private string scheduledMaintenancePopup_Message;

        /// <summary>
        /// Display text supplied by the opener; nothing in this class reads it.
        /// </summary>
        public string ScheduledMaintenancePopup_Message
        {
            get => scheduledMaintenancePopup_Message;
            set
            {
                if (string.Equals(scheduledMaintenancePopup_Message, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                scheduledMaintenancePopup_Message = value;
                OnPropertyChanged(nameof(ScheduledMaintenancePopup_Message));
            }
        }

        /// <summary>
        /// Must be set before the close command runs with DoNotRemindChecked true, because it is
        /// passed as-is to the hide request.
        /// </summary>
        private BackOfficeNotification backOfficeNotification;
        public BackOfficeNotification BackOfficeNotification
        {
            get => backOfficeNotification;
            set
            {
                if (Equals(backOfficeNotification, value))
                {
                    return;
                }

                backOfficeNotification = value;
                OnPropertyChanged(nameof(BackOfficeNotification));
            }
        }

        private bool doNotRemindChecked;
        /// <summary>
        /// Only read when the close command runs; toggling it has no other effect.
        /// </summary>
        public bool DoNotRemindChecked
        {
            get => doNotRemindChecked;
            set
            {
                if (doNotRemindChecked == value)
                {
                    return;
                }

                doNotRemindChecked = value;
                OnPropertyChanged(nameof(DoNotRemindChecked));
            }
        }

        private ICommand closeScheduledMaintenancePopupCommand;
        public ICommand CloseScheduledMaintenancePopupCommand
        {
            get => closeScheduledMaintenancePopupCommand;
            set
            {
                if (Equals(closeScheduledMaintenancePopupCommand, value))
                {
                    return;
                }

                closeScheduledMaintenancePopupCommand = value;
                OnPropertyChanged(nameof(CloseScheduledMaintenancePopupCommand));
            }
        }

        public ScheduledMaintenancePopupViewModel(IBrandingService brandingService,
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
                                    IExpenseCounterService expenseCounterService
        )
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService, supervisorSyncService, mediaService, parserService, tripSyncService, pageLocator, expenseCounterService)
        {
            // The hide request completes before the popup closes. If that await throws, the close
            // line is never reached and the popup stays open. With the box unticked, no request is
            // sent.
            CloseScheduledMaintenancePopupCommand = new Command(async () =>
            {
                if (DoNotRemindChecked)
                {
                    await restClientService.HideScheduledMaintenancePopup(BackOfficeNotification);
                }

                await navigationService.ClosePopupAsync(this, true);
            });
        }
    }
}
