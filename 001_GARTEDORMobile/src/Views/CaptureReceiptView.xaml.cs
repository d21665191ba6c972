/*
 * Hosts a camera capture control and swaps in an image crop view once that control enters crop
 * mode. Property changes on captureView drive the flow: entering capture mode asks the view model
 * to set the capture title, and entering crop mode loads the latest photo bytes into one reused
 * ImageCropView. A button click starts the crop, and the crop callback passes the resulting media
 * file to the view model's FinishProcessCommand.
 */
using System;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class CaptureReceiptView : BaseContentPage, IView<GARTEDOR.Mobile.ViewModels.CaptureReceiptViewModel>
    {
        #region Lifecycle

        ImageCropView cropviewInUse;
        GARTEDOR.Mobile.ViewModels.CaptureReceiptViewModel viewModel;

        public CaptureReceiptView()
        {
            InitializeComponent();

            // The crop view is created once and reused for every crop. Its InitialImage here is
            // whatever captureView holds at construction, and HandleCropContent replaces it. The
            // callback reads ViewModel only when it runs, so the binding context must be set by
            // then.
            this.cropviewInUse = new ImageCropView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InitialImage = this.captureView.PhotoInBytes,
                CropCallback = (NeoMediaFile mediafile) => ViewModel.FinishProcessCommand.Execute(mediafile)
            };

            // Both checks act only when a mode turns true; a mode turning false does nothing here.
            captureView.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(CameraCaptureView.IsCaptureMode))
                {
                    var captureview = s as CameraCaptureView;
                    if (captureview.IsCaptureMode)
                    {
                        this.ViewModel?.SetCaptureTitleCommand?.Execute(null);
                    }
                }

                if (e.PropertyName == nameof(CameraCaptureView.IsCropMode))
                {
                    var captureview = s as CameraCaptureView;
                    if (captureview.IsCropMode)
                    {
                        this.HandleCropContent();
                    }
                }
            };
        }

        void HandleCropContent()
        {
            // The container is emptied before the queued block runs, so the crop view is detached
            // and then reattached holding the photo read at that moment.
            cropContainer.Content = null;
            Device.BeginInvokeOnMainThread(async () =>
            {
                this.ViewModel?.SetCropTitleCommand?.Execute(null);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Only iOS waits before loading the photo; other platforms load it at once.
                    await Task.Delay(200);
                }

                this.cropviewInUse.InitialImage = captureView.PhotoInBytes;
                cropContainer.Content = this.cropviewInUse;
            });
        }
        #endregion
        #region Commands

        public void Handle_Clicked(object sender, EventArgs e)
        {
            // Does nothing if the crop view has no CropAction set.
            this.cropviewInUse?.CropAction?.Invoke();
        }
        #endregion
        #region Events
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.IsVisible = true;
        }

        protected override void OnDisappearing()
        {
            // Leaving the page makes it transparent and hidden; OnAppearing shows it again.
            this.BackgroundColor = Color.Transparent;
            this.IsVisible = false;
            base.OnDisappearing();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context keeps the previous view model; a context of another type sets
            // ViewModel to null through the as cast.
            if (this.BindingContext == null)
            {
                return;
            }

            this.ViewModel = this.BindingContext as GARTEDOR.Mobile.ViewModels.CaptureReceiptViewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            // The view model decides how the back button is handled, so it must be set by then.
            return this.ViewModel.OnBackButtonPressed(null);
        }

        #endregion

        #region Properties
        public GARTEDOR.Mobile.ViewModels.CaptureReceiptViewModel ViewModel
        {
            get => this.viewModel;
            set
            {
                // Assigning the same instance raises no change notification.
                if (Equals(this.viewModel, value))
                    return;
                this.viewModel = value;
                this.OnPropertyChanged();
            }
        }
        #endregion
    }
}
