using Autofac;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using GARTEDOR.Mobile.ViewModels;
using GARTEDOR.Mobile.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace GARTEDOR.Mobile.Views
{
    public partial class QrActivationView : BaseContentPage, IView<QrActivationViewModel>
    {
        #region Private Fields

        readonly INavigationService navigation;
        private QrActivationViewModel viewModel;
        private ZXingScannerView scanner;
        private bool firstRun;

        #endregion

        #region Properties

        public QrActivationViewModel ViewModel
        {
            get => viewModel;
            set
            {
                if (Equals(viewModel, value))
                    return;

                viewModel = value;
                this.OnPropertyChanged();
            }
        }

        #endregion

        #region Constructors

        public QrActivationView()
        {
            InitializeComponent();

            this.navigation = App.Container.Resolve<INavigationService>();

            this.tabbedBar.SelectCommand = new Command(() =>
            {
                var indexTab = (int)this.tabbedBar.SelectedTab;
                ViewModel?.SetActiveTab(indexTab);

            });
        }

        #endregion

        #region Private methods

        private void CheckPermission()
        {
            // Runs on the main thread because permission prompts, modal navigation and adding the
            // scanner view all touch the UI. Exceptions are logged, never rethrown, so a failed
            // check leaves the page without a scanner.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                    if (status != PermissionStatus.Granted)
                        status = await Permissions.RequestAsync<Permissions.Camera>();

                    if (status == PermissionStatus.Granted)
                    {
                        // On iOS, when the page disappeared before any scanner was built, it is
                        // closed and pushed again as a fresh modal instead of adding the scanner
                        // in place. The flag is cleared so the next appearance builds the scanner.
                        if (this.firstRun && Device.RuntimePlatform == Device.iOS)
                        {
                            await this.navigation.PopModalAsync(false);
                            await this.navigation.PushModalAsync(typeof(QrActivationViewModel), null, null, false, false);

                            this.firstRun = false;
                        }
                        else
                            InitScanner();
                    }
                    else
                    {
                        // Permission was refused. The user may open the system settings to grant
                        // it; cancelling leaves the page without a camera.
                        if (await App.Container.Resolve<IDialogService>().ConfirmAsync(Resource.NoPermission_Camera_Message, Resource.Oops_Label, Resource.OpenSettings_Label, Resource.Message_Cancel))
                        {
                            Device.BeginInvokeOnMainThread(() => AppInfo.ShowSettingsUI());
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    App.LogNativeError($"{nameof(QrActivationView)}.{nameof(CheckPermission)}", ex);
                }
            });
        }

        /// <summary>
        /// (WORKAROUND FOR A BUG RELATED TO TAB CONTROL AND THE ZXINGSCANNERVIEW WHICH IN iOS THE CAMERA IS NOT STARTED WHEN THE SCANNER IS ADDED IN TEH XAML)
        /// </summary>
        private void InitScanner()
        {
            // Builds the scanner in code and inserts it into the first tab, rather than declaring
            // it in XAML. The command and the initial flags come from ViewModel, so ViewModel must
            // be set before the page appears. A scanner built on an earlier appearance is only
            // started again, so no second camera or tap handler is added.
            if (this.scanner != null)
            {
                this.scanner.IsScanning = true;
                this.scanner.IsAnalyzing = true;
                return;
            }

            var scanner = new ZXingScannerView
            {
                AutomationId = "scanner", // DON'T DELETE. USED FOR UI AUTOMATION.
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ScanResultCommand = ViewModel.ScanCommand,
                IsAnalyzing = ViewModel.IsAnalyzing,
                IsScanning = ViewModel.IsScanning,
            };

            this.scanner = scanner;
            // Only QR codes are decoded. The 5 ms delays keep analysis nearly continuous, and
            // repeated scans may fire ScanCommand again after only 5 ms.
            this.scanner.Options.UseNativeScanning = true;
            this.scanner.Options.DelayBetweenAnalyzingFrames = 5;
            this.scanner.Options.DelayBetweenContinuousScans = 5;
            this.scanner.Options.PossibleFormats = new System.Collections.Generic.List<BarcodeFormat>() { BarcodeFormat.QR_CODE };

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                this.scanner.AutoFocus();
            };

            // The overlay sits above the camera and would swallow taps, so the tap handler goes on
            // the overlay to trigger autofocus.
            this.scannerOverlay.GestureRecognizers.Add(tap);

            // Inserted at index 0 so it draws beneath the other children of the tab. It spans
            // three rows from row 0 to fill the tab behind the overlay.
            Grid.SetRowSpan(this.scanner, 3);
            Grid.SetRow(this.scanner, 0);
            this.tab1.Children.Insert(0, this.scanner);

            if (this.scanner != null)
            {
                // Forced on after insertion, overriding the values copied from ViewModel, so the
                // camera starts as soon as the view is added.
                this.scanner.IsScanning = true;
                this.scanner.IsAnalyzing = true;
                this.scanner.AutoFocus();
            }
        }

        #endregion

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                ViewModel = BindingContext as QrActivationViewModel;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The check repeats each time the page appears, so a grant made in the settings takes
            // effect on return.
            CheckPermission();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            //TO FIX SCANNING BUG
            // The camera is stopped when the page leaves; InitScanner starts it again on return.
            // On iOS, if no scanner was ever created, the next appearance takes the re-push path.
            if (this.scanner != null)
            {
                this.scanner.IsScanning = false;
                this.scanner.IsAnalyzing = false;
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                this.firstRun = true;
            }
        }

        /// <summary>
        /// Returning true suppresses the default back navigation; BackCommand decides what happens.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            this.ViewModel?.BackCommand?.Execute(null);
            return true;
        }
    }
}
