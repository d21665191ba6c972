/*
 * Backs a popup shown before an uncertified receipt source is used, offering to continue or
 * cancel. ExpenseReceiptPopupViewModel creates it and stores the action the user chose in
 * ContinueAction. Continue closes the popup and then runs that action; Cancel only closes it. A
 * toggle lets the user turn the hint off for later selections by setting a persisted setting.
 */
using System;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class DematHintPopupViewModel : PopupViewModel
    {
        /// <summary>
        /// Set by the opener before the popup is shown. It may be null, in which case Continue only
        /// closes the popup.
        /// </summary>
        public Action ContinueAction;

        private bool isRemindHintToggled;
        /// <summary>
        /// Bound to the do-not-remind toggle. It is only read when Continue runs, so toggling it
        /// and then cancelling changes nothing.
        /// </summary>
        public bool IsRemindHintToggled
        {
            get => isRemindHintToggled;
            set
            {
                if (isRemindHintToggled == value)
                {
                    return;
                }

                isRemindHintToggled = value;

                OnPropertyChanged(nameof(IsRemindHintToggled));
            }
        }

        private ICommand continueUncertifiedCommand;
        public ICommand ContinueUncertifiedCommand
        {
            get => continueUncertifiedCommand;
            set
            {
                if (Equals(continueUncertifiedCommand, value))
                {
                    return;
                }

                continueUncertifiedCommand = value;
                OnPropertyChanged(nameof(ContinueUncertifiedCommand));
            }
        }

        private ICommand cancelUncertifiedCommand;
        public ICommand CancelUncertifiedCommand
        {
            get => cancelUncertifiedCommand;
            set
            {
                if (Equals(cancelUncertifiedCommand, value))
                {
                    return;
                }

                cancelUncertifiedCommand = value;
                OnPropertyChanged(nameof(CancelUncertifiedCommand));
            }
        }


        public DematHintPopupViewModel(IBrandingService brandingService,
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
            // The setting is written only when the toggle is on, so continuing with it off never
            // clears a SkipDematHint that is already true. The close is awaited before
            // ContinueAction runs, so the follow-up step starts only once the popup is gone.
            ContinueUncertifiedCommand = new Command(async () =>
            {
                if (IsRemindHintToggled)
                {
                    settingsService.SkipDematHint = IsRemindHintToggled;
                }

                await navigationService.ClosePopupAsync(this, true);

                ContinueAction?.Invoke();
            });

            // Cancel reuses the base close command and never invokes ContinueAction, so the
            // selected source action is dropped.
            CancelUncertifiedCommand = new Command(() =>
             {
                 ClosePopupAnimatedCommand.Execute(null);
             });
        }
    }
}
