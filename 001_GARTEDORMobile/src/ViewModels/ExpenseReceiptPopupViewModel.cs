/*
 * Drives the popup where the user chooses how to attach an expense receipt: take a photo, pick one
 * from the gallery, or pick a PDF. The constructor reads device capabilities from the media
 * service, builds one menu option per available source, and wires SelectOptionCommand. The opener
 * supplies the three source actions. A selection is mapped to one of them by SelectFinalAction,
 * and NeedsDematHint then decides whether to run it at once or first show DematHintPopupViewModel,
 * which receives the same action as its ContinueAction. The certified and uncertified labels are
 * filled only for the Spain demat process.
 */
using System;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class ExpenseReceiptPopupViewModel : PopupViewModel
    {
        /// <summary>
        /// Kept so OpenDematHintPopup can create the hint popup's view model.
        /// </summary>
        private IPageLocator pageLocator;

        /// <summary>
        /// Supplied by the opener. They are only read when an option is selected, so they can be
        /// assigned after construction.
        /// </summary>
        public Action TakePhotoAction;
        public Action PickPhotoAction;
        public Action PickPDFAction;
        /// <summary>
        /// Holds the action for the last selection. NeedsDematHint compares it against
        /// TakePhotoAction, and the hint popup receives it as ContinueAction.
        /// </summary>
        public Action FinalAction;

        private ICommand selectOptionCommand;
        public ICommand SelectOptionCommand
        {
            get => selectOptionCommand;
            set
            {
                if (Equals(selectOptionCommand, value))
                {
                    return;
                }

                selectOptionCommand = value;
                OnPropertyChanged(nameof(SelectOptionCommand));
            }
        }

        /// <summary>
        /// These three flags are set once in the constructor, before BuildOptions reads them.
        /// Changing them later raises PropertyChanged but does not rebuild Options.
        /// </summary>
        private bool takePhotoEnable;
        public bool CanTakePhoto
        {
            get => takePhotoEnable;
            set
            {
                if (takePhotoEnable == value)
                {
                    return;
                }

                takePhotoEnable = value;
                OnPropertyChanged(nameof(CanTakePhoto));
            }
        }

        private bool pickPhotoEnable;
        public bool CanPickPhoto
        {
            get => pickPhotoEnable;
            set
            {
                if (pickPhotoEnable == value)
                {
                    return;
                }

                pickPhotoEnable = value;
                OnPropertyChanged(nameof(CanPickPhoto));
            }
        }

        private bool pickPDFEnable;
        public bool CanPickPDF
        {
            get => pickPDFEnable;
            set
            {
                if (pickPDFEnable == value)
                {
                    return;
                }

                pickPDFEnable = value;
                OnPropertyChanged(nameof(CanPickPDF));
            }
        }

        /// <summary>
        /// Filled by BuildOptions in the order photo, gallery, PDF, skipping any source whose flag
        /// is false.
        /// </summary>
        private ObservableRangeCollection<MenuOptionModel> options = new ObservableRangeCollection<MenuOptionModel>();

        /// <summary>
        /// Keys into the application resource dictionary. The value looked up for each key is
        /// turned into a string and used as the option's Image.
        /// </summary>
        string ModalTakePhotoSvgImagePath = "ModalTakePhotoSvgImagePath";

        string ModalSelectGallerySvgImagePath = "ModalSelectGallerySvgImagePath";

        string ModalSelectPDFSvgImagePath = "ModalSelectPDFSvgImagePath";

        private string takePhotoLabel;
        public string TakePhotoLabel
        {
            get => takePhotoLabel;
            set
            {
                if (string.Equals(takePhotoLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                takePhotoLabel = value;
                OnPropertyChanged(nameof(TakePhotoLabel));
            }
        }

        private string pickPhotoLabel;
        public string PickPhotoLabel
        {
            get => pickPhotoLabel;
            set
            {
                if (string.Equals(pickPhotoLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                pickPhotoLabel = value;
                OnPropertyChanged(nameof(PickPhotoLabel));
            }
        }

        private string pickPEDFLabel;
        public string PickPDFLabel
        {
            get => pickPEDFLabel;
            set
            {
                if (string.Equals(pickPEDFLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                pickPEDFLabel = value;
                OnPropertyChanged(nameof(PickPDFLabel));
            }
        }

        /// <summary>
        /// Both labels stay null unless BuildOptions finds the Spain demat process, so in other
        /// modes the options carry no certification label.
        /// </summary>
        private string certifiedLabel;
        public string CertifiedLabel
        {
            get => certifiedLabel;
            set
            {
                if (string.Equals(certifiedLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                certifiedLabel = value;
                OnPropertyChanged(nameof(CertifiedLabel));
            }
        }

        private string uncertifiedLabel;
        public string UncertifiedLabel
        {
            get => uncertifiedLabel;
            set
            {
                if (string.Equals(uncertifiedLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                uncertifiedLabel = value;
                OnPropertyChanged(nameof(UncertifiedLabel));
            }
        }

        /// <summary>
        /// True for every demat process except Disabled. It is read fresh from settings on each
        /// access.
        /// </summary>
        private bool isDematAvailable => Settings.UserSettings.DematProcess != DematSpecificProcesses.Disabled;

        private MenuOptionModel selectedOption;
        public MenuOptionModel SelectedOption
        {
            get => selectedOption;
            set
            {
                if (Equals(selectedOption, value))
                {
                    return;
                }

                selectedOption = value;
                OnPropertyChanged(nameof(SelectedOption));
            }
        }

        public ObservableRangeCollection<MenuOptionModel> Options
        {
            get => options;
            set
            {
                if (Equals(options, value))
                {
                    return;
                }

                options = value;
                OnPropertyChanged(nameof(Options));
            }
        }

        public ExpenseReceiptPopupViewModel(IBrandingService brandingService,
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
            this.pageLocator = pageLocator;

            // CanPickPDF is always true here, so the PDF option is always offered; the other two
            // depend on the media service.
            CanTakePhoto = mediaService.CanTakePhoto;
            CanPickPhoto = mediaService.CanPickPhoto;
            CanPickPDF = true;

            // Must run after the capability flags are set, because BuildOptions reads them.
            BuildOptions();

            // A parameter that is not a MenuOptionModel is ignored. SelectFinalAction must run
            // before NeedsDematHint, because NeedsDematHint compares FinalAction. When the hint is
            // shown, FinalAction is not invoked here: the hint popup invokes it on Continue, and
            // Cancel drops it.
            SelectOptionCommand = new Command((object param) =>
            {
                if (param is not MenuOptionModel option)
                {
                    return;
                }

                SelectedOption = option;

                SelectFinalAction();

                if (NeedsDematHint())
                {
                    OpenDematHintPopup();

                    return;
                }

                FinalAction?.Invoke();
            });
        }

        /// <summary>
        /// Builds the menu options.
        /// </summary>
        public void BuildOptions()
        {
            // The labels are assigned before the options are built because each option copies the
            // label string when it is created. The camera option gets CertifiedLabel; the gallery
            // and PDF options get UncertifiedLabel.
            if (Settings.UserSettings.DematProcess == DematSpecificProcesses.Spain)
            {
                CertifiedLabel = Resource.Demat_Label_Certified;
                UncertifiedLabel = Resource.Demat_Label_Uncertified;
            }

            // Each call appends to Options without clearing it, so a second call adds a second set
            // of entries.
            if (CanTakePhoto)
            {
                Options.Add(new MenuOptionModel
                {
                    Label = Resource.Message_TakePhoto,
                    CertifLabel = CertifiedLabel,
                    Image = Xamarin.Forms.Application.Current.Resources[ModalTakePhotoSvgImagePath].ToString(),
                    OptionType = MenuOptionType.TakePhoto
                });
            }

            if (CanPickPhoto)
            {
                Options.Add(new MenuOptionModel
                {
                    Label = Resource.Message_PickPhoto,
                    CertifLabel = UncertifiedLabel,
                    Image = Xamarin.Forms.Application.Current.Resources[ModalSelectGallerySvgImagePath].ToString(),
                    OptionType = MenuOptionType.PickPhoto
                });
            }

            if (CanPickPDF)
            {
                Options.Add(new MenuOptionModel
                {
                    Label = Resource.Message_PickPDF,
                    CertifLabel = UncertifiedLabel,
                    Image = Xamarin.Forms.Application.Current.Resources[ModalSelectPDFSvgImagePath].ToString(),
                    OptionType = MenuOptionType.PickPDF
                });
            }
        }

        /// <summary>
        /// Opens the demat hint popup.
        /// </summary>
        private void OpenDematHintPopup()
        {
            // The view model is created, and FinalAction is read, inside the main-thread callback.
            // The hint therefore receives whatever FinalAction holds when that callback runs.
            Device.BeginInvokeOnMainThread(async () =>
                        {
                            var dematHintPopupVm = pageLocator.CreateViewModel<DematHintPopupViewModel>();
                            dematHintPopupVm.ContinueAction = FinalAction;

                            await Navigation.ShowPopupAsync(dematHintPopupVm);
                        });
        }

        /// <summary>
        /// Determines if the demat hint needs to be shown.
        /// </summary>
        private bool NeedsDematHint()
        {
            // Worked case: with the Spain process and SkipDematHint false, picking the PDF option
            // sets FinalAction to PickPDFAction, which differs from TakePhotoAction, so the hint
            // is shown. Picking the camera option returns false and the photo action runs
            // directly. Any other enabled process also returns false.
            if (!isDematAvailable)
            {
                return false;
            }

            // Set to true by the hint popup when the user continues with the remind toggle on.
            if (Settings.SkipDematHint)
            {
                return false;
            }

            return Settings.UserSettings.DematProcess == DematSpecificProcesses.Spain && FinalAction != TakePhotoAction;
        }

        /// <summary>
        /// Selects the final action.
        /// </summary>
        private void SelectFinalAction()
        {
            // An option type outside these three cases leaves FinalAction at its previous value.
            switch (SelectedOption.OptionType)
            {
                case MenuOptionType.TakePhoto:
                    FinalAction = TakePhotoAction;
                    break;

                case MenuOptionType.PickPhoto:
                    FinalAction = PickPhotoAction;
                    break;

                case MenuOptionType.PickPDF:
                    FinalAction = PickPDFAction;
                    break;
            }
        }
    }
}
