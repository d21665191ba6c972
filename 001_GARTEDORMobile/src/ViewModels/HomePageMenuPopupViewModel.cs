/*
 * Drives the home-page quick-action popup that lists expense and travel shortcuts. The constructor
 * decides whether section titles show, fills the two item lists from the user's rights and
 * settings, and wires SelectedItemCommand. A tapped item is mapped by its type to one of the
 * commands inherited from HomeViewModel; that command is executed, and the popup is then closed
 * through the base ClosePopupAnimatedCommand. Nothing is rebuilt after construction, so the lists
 * reflect the settings at the time the view model is created.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class HomePageMenuPopupViewModel : PopupViewModel
    {
        private ICommand selectedItemCommand;
        /// <summary>
        /// Bound to item taps and receives the tapped item as its parameter.
        /// </summary>
        public ICommand SelectedItemCommand
        {
            get => selectedItemCommand;
            set
            {
                if (Equals(selectedItemCommand, value))
                {
                    return;
                }

                selectedItemCommand = value;
                OnPropertyChanged(nameof(SelectedItemCommand));
            }
        }

        /// <summary>
        /// Private and set only by SelectedItemCommand. It keeps its value between selections.
        /// </summary>
        private ICommand itemCommand;
        private ICommand ItemCommand
        {
            get => itemCommand;
            set
            {
                if (Equals(itemCommand, value))
                {
                    return;
                }

                itemCommand = value;
                OnPropertyChanged(nameof(ItemCommand));
            }
        }

        /// <summary>
        /// Backing lists exposed through ItemsExpense and ItemsTravel. BuildMenu appends to them.
        /// </summary>
        ObservableCollection<HomePageMenuItemModel> itemsExpense = new ObservableCollection<HomePageMenuItemModel>();
        ObservableCollection<HomePageMenuItemModel> itemsTravel = new ObservableCollection<HomePageMenuItemModel>();

        private HomePageMenuItemModel selectedItem;
        /// <summary>
        /// Set from the tapped item before dispatch; the switch reads this property rather than the
        /// parameter.
        /// </summary>
        public HomePageMenuItemModel SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value))
                {
                    return;
                }

                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        private bool displayTitles;
        public bool DisplayTitles
        {
            get => displayTitles;
            set
            {
                if (displayTitles == value)
                {
                    return;
                }

                displayTitles = value;
                OnPropertyChanged(nameof(DisplayTitles));
            }
        }

        public ObservableCollection<HomePageMenuItemModel> ItemsExpense
        {
            get => itemsExpense;
            set
            {
                if (Equals(itemsExpense, value))
                {
                    return;
                }

                itemsExpense = value;
                OnPropertyChanged(nameof(ItemsExpense));
            }
        }

        public ObservableCollection<HomePageMenuItemModel> ItemsTravel
        {
            get => itemsTravel;
            set
            {
                if (Equals(itemsTravel, value))
                {
                    return;
                }

                itemsTravel = value;
                OnPropertyChanged(nameof(ItemsTravel));
            }
        }

        public HomePageMenuPopupViewModel(IBrandingService brandingService,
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
            // True only when the user has both travel and expense rights, the only case where both
            // sections can appear. Example: a user with expense rights only gets false, and the
            // travel list stays empty.
            DisplayTitles = Settings.User.CanUseTravel && Settings.User.CanUseNeoExpense;

            BuildMenu();

            SelectedItemCommand = new Command((object param) =>
            {
                // Anything other than a HomePageMenuItemModel is ignored.
                if (param is not HomePageMenuItemModel item)
                {
                    return;
                }

                SelectedItem = item;

                // Each item type picks an inherited command. A type not listed here leaves
                // ItemCommand as an earlier selection set it, so that command would run again. On
                // the first selection ItemCommand is null, so nothing runs.
                switch (SelectedItem.ItemType)
                {
                    case HomePageMenuItemType.Expense_Receipt_Scan:
                        ItemCommand = NewOCRExpenseCommand;
                        break;

                    case HomePageMenuItemType.Expense_Receipt:
                        ItemCommand = NewExpenseCommand;
                        break;

                    case HomePageMenuItemType.Expense_Report:
                        ItemCommand = NewReportCommand;
                        break;

                    case HomePageMenuItemType.Travel_Trip:
                        ItemCommand = SearchCommand;
                        break;
                }

                // The chosen command runs first. The close is then posted to the main thread
                // rather than run inline, and it happens even when no command ran.
                ItemCommand?.Execute(null);

                Device.BeginInvokeOnMainThread(() =>
                {
                    ClosePopupAnimatedCommand.Execute(null);
                });
            });
        }

        /// <summary>
        /// Builds the home page menu.
        /// </summary>
        public void BuildMenu()
        {
            // Expense rows in display order: scan (only when OCR is enabled), add receipt, add
            // report. With expense rights and OCR off, the list holds two rows. The method
            // appends, so calling it again duplicates rows.
            if (Settings.User.CanUseNeoExpense)
            {
                if (Settings.UserSettings.IsOcrEnabled)
                {// Scan Receipt
                    ItemsExpense.Add(
                        new HomePageMenuItemModel
                        {
                            Title = Resource.Scan_Receipt_FAB_Button_Label,
                            Description = Resource.HomePage_Menu_ScanReceipt_Description,
                            ItemImage = ImageResources.Big_ScanReceipt,
                            ItemType = HomePageMenuItemType.Expense_Receipt_Scan,
                        });
                }

                // Add Receipt
                ItemsExpense.Add(
                    new HomePageMenuItemModel
                    {
                        Title = Resource.HomePage_Menu_AddExpense_Title,
                        ItemImage = ImageResources.Big_AddReceipt,
                        ItemType = HomePageMenuItemType.Expense_Receipt,
                    });


                // Add Report
                ItemsExpense.Add(
                    new HomePageMenuItemModel
                    {
                        Title = Resource.HomePage_Menu_AddReport_Title,
                        ItemImage = ImageResources.Big_AddExpenseReport,
                        ItemType = HomePageMenuItemType.Expense_Report,
                    });
            }

            // The travel section has a single create-trip row, which SelectedItemCommand maps to
            // SearchCommand.
            if (Settings.User.CanUseTravel)
            {
                // Create trip
                ItemsTravel.Add(
                    new HomePageMenuItemModel
                    {
                        Title = Resource.HomePage_Menu_CreateTrip_Title,
                        Description = Resource.HomePage_Menu_CreateTrip_Description,
                        ItemImage = ImageResources.Big_Trip,
                        ItemType = HomePageMenuItemType.Travel_Trip,
                    });
            }
        }
    }
}
