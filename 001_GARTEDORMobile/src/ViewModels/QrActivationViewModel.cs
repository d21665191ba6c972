/*
 * Drives QR-code activation: it shows a numbered list of how-to steps, moves to the scanner tab,
 * reads the scanned code, and starts activation. ScanCommand passes each scanner result to
 * OnScanQR. OnScanQR only acts while tab 1 is active, splits the code into activation code and
 * client ID, and calls the inherited Activate. Validate then needs both values and a base URI for
 * the client ID. The scanner is stopped when the view disappears or when the user chooses the
 * no-QR path.
 */
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing;

namespace GARTEDOR.Mobile.ViewModels
{
    public class QrActivationViewModel: ActivationViewModel
	{
        private ICommand noQRCommand;
        public ICommand NoQRCommand
        {
            get
            {
                return noQRCommand;
            }
            set
            {
                if (object.Equals(noQRCommand, value))
                {
                    return;
                }
                noQRCommand = value;
                OnPropertyChanged(nameof(NoQRCommand));
            }
        }

		ObservableRangeCollection<HowToModel> howToList = new ObservableRangeCollection<HowToModel>();
		public ObservableRangeCollection<HowToModel> HowToList
		{
			get
			{
				return howToList;
			}
			set
			{
				if (object.Equals(howToList, value))
				{
					return;
				}
				howToList = value;
				OnPropertyChanged(nameof(HowToList));
			}
		}

		ICommand goToScanQRCommand;
		public ICommand GoToScanQRCommand
		{
			get
			{
				return goToScanQRCommand;
			}
			set
			{
				if (object.Equals(goToScanQRCommand, value))
				{
					return;
				}
				goToScanQRCommand = value;
				OnPropertyChanged(nameof(GoToScanQRCommand));
			}
		}

		private ICommand scanCommand;
		public ICommand ScanCommand
		{
			get
			{
				return scanCommand;
			}
			private set
			{
				if (object.Equals(scanCommand, value))
				{
					return;
				}
				scanCommand = value;
				OnPropertyChanged(nameof(ScanCommand));
			}
		}

		public QrActivationViewModel(IBrandingService brandingService, INavigationService navigationService, ISettingsService settingsService, IRestClientService restClientService, IDialogService dialogService, IStatisticsService statisticsService, IDeviceInfo deviceInfo) : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService, deviceInfo)
		{
			// Step positions are one-based; IndexOf returns the first match, so two identical step
			// texts would get the same position.
			List<HowToModel> steps = new List<HowToModel>();
			var stepList = new List<string> 
			{
				Resource.QRActivationView_Step1,
				Resource.QRActivationView_Step2,
				Resource.QRActivationView_Step3,
				Resource.QRActivationView_Step4
			};
			stepList.ForEach(step => {
				steps.Add(new HowToModel { Position = stepList.IndexOf(step) + 1, Description = step });
			});
			// Adds all steps in one range call so the list view updates once.
			HowToList.AddRange(steps, System.Collections.Specialized.NotifyCollectionChangedAction.Add);

			// The scanner's argument is cast to a ZXing Result; anything else becomes null, and
			// OnScanQR ignores null.
			ScanCommand = new Command(async (arg) =>
			{
				await OnScanQR(arg as Result);
			});

			GoToScanQRCommand = new Command(() =>
			{
				SetActiveTab(1);
			});

			// Opens the alternate activation screen as a modal without waiting for it and stops
			// the scanner straight away.
			NoQRCommand = new Command(() =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					IsBusy = true;
					Navigation.PushModalAsync(typeof(AlternateActivationViewModel), null, null, false, false);
					StopScanner();
					IsBusy = false;
				});
			});
		}

		public override void OnDisappearing()
		{
			StopScanner();
			base.OnDisappearing();
		}

		public async Task OnScanQR(Result result)
		{
            // Scans are ignored unless the scanner tab is the active one.
            if (IsTab1Active == true) {
                try {
                    App.Logger.Debug(nameof(ActivationViewModel) + "." + nameof(OnScanQR), $"{result?.Text}");

                    // Empty results and codes starting with "[One]" are dropped without any
                    // message.
                    if (result == null ||
                        string.IsNullOrEmpty(result.Text) ||
                        result.Text.StartsWith("[One]"))
                    {
                        return;
                    }

                    // Removes the "[Webfront]" marker anywhere in the text, then splits on single
                    // spaces. For example, "[Webfront]ABC123 client42" becomes code "ABC123" and
                    // client ID "client42".
                    var qrCodeText = result.Text.Replace("[Webfront]", "");
                    var values = qrCodeText.Split(new[]{' '});

                    // Anything other than exactly two parts, such as text with a double space, is
                    // ignored.
                    if (values.Length != 2)
                    {
                        return;
                    }

                    ClientID = values[1];
                    ActivationCode = values[0];

                    await Activate(QRUsed: true);
                }
                catch(System.Exception e) {
                    App.LogNativeError(nameof(QrActivationViewModel) + "." + nameof(OnScanQR), e);
                }
            }
		}

		public override bool Validate()
		{
			if (string.IsNullOrEmpty(ActivationCode) || string.IsNullOrEmpty(ClientID) )
			{
				ErrorMessage = Resource.Message_InvalidQRCode;
				return false;
			}
            // A client ID that does not map to a base URI is rejected before any request is made.
            if (Settings.BaseURIFromClientID(ClientID) == null)
			{
				ErrorMessage = Resource.Message_InvalidClientId;
				return false;
			}

			return true;
		}
    }
}
