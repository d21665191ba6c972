/*
 * Drives a receipt capture-and-crop screen that is shown modally. Two commands switch the view
 * title between the capture stage and the crop stage. Finishing and backing out both report to
 * listeners by sending a "CropPic" message through MessagingCenter. Finishing sends the chosen
 * media file, while back, from the toolbar or the hardware button, sends null so listeners can
 * tell a cancel from a result.
 */
using System;
using System.Windows.Input;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.ViewModels
{
    public class CaptureReceiptViewModel : ViewModel
    {
        ICommand _setCaptureTitleCommand;

        public ICommand SetCaptureTitleCommand
        {
            get => _setCaptureTitleCommand;
            set
            {
                if (Equals(_setCaptureTitleCommand, value))
                    return;
                _setCaptureTitleCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _setCropTitleCommand;

        public ICommand SetCropTitleCommand
        {
            get => _setCropTitleCommand;
            set
            {
                if (Equals(_setCropTitleCommand, value))
                    return;
                _setCropTitleCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _finishProcessCommand;

        public ICommand FinishProcessCommand
        {
            get => _finishProcessCommand;
            set
            {
                if (Equals(_finishProcessCommand, value))
                    return;
                _finishProcessCommand = value;
                OnPropertyChanged();
            }
        }

        public byte[] ReceiptPhoto;

        public CaptureReceiptViewModel(IBrandingService brandingService, INavigationService navigationService,
            ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService,
            IStatisticsService statisticsService) : base(brandingService, navigationService, settingsService,
            restClientService, dialogService, statisticsService)
        {
            // Set before BackCommand is assigned below: changing ShowModalBack makes the base
            // class replace BackCommand with a modal-pop command, and the later assignment in this
            // constructor overrides that.
            ShowModalBack = true;

            SetCaptureTitleCommand = new Command(() =>
            {
                ViewTitle = Resource.CaptureReceipt_Capture_ViewTitle;
            });

            SetCropTitleCommand = new Command(() =>
            {
                ViewTitle = Resource.CaptureReceipt_CropTitle_ViewTitle;
            });

            // Starts the screen with the capture-stage title.
            SetCaptureTitleCommand.Execute(null);

            BackCommand = new Command(() =>
            {
                MessagingCenter.Send(this, "CropPic", (NeoMediaFile)null);
            });

            FinishProcessCommand = new Command(param =>
            {
                // Any parameter that is not a NeoMediaFile is sent as null, the same as
                // cancelling.
                MessagingCenter.Send(this, "CropPic", param as NeoMediaFile);
            });
        }

        /// <summary>
        /// Routes the hardware back button through the "CropPic" cancel message and returns true so
        /// the press counts as handled; the callback is never invoked.
        /// </summary>
        public override bool OnBackButtonPressed(Action callback)
        {
            BackCommand.Execute(null);
            return true;
        }
    }
}
