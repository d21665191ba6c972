/*
 * Holds the state of a trip list screen: the trip sync service, the selected trip, a date and time
 * used for demo-mode filtering, and commands to open a trip and to refresh the list from the
 * server. IsRefreshing is the shared gate. It blocks trip selection while a refresh runs and is
 * read by the refresh command's canExecute, and each change to it also re-announces SyncMessage.
 * Refresh results are mapped to a message and toast type, and only non-Ok outcomes are shown as a
 * banner. In demo mode, every change of CurrentDate or CurrentTime refilters the trips.
 */
using System;
using System.Linq;
using System.Windows.Input;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Dialogs;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Args;
using GARTEDOR.Mobile.Models.Requests;
using GARTEDOR.Mobile.Resources;
using GARTEDOR.Mobile.Services;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace GARTEDOR.Mobile.ViewModels
{
    public class MyTripsViewModel : ViewModel
    {
        #region Members

        private DateTime currentDate = DateTime.Today;
        /// <summary>
        /// A snapshot of the time of day at construction, truncated to whole seconds; it is not
        /// updated afterwards.
        /// </summary>
        private TimeSpan currentTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
        private ITripSyncService tripService;
        private TripModel selectedTrip;
        private ICommand selectTripCommand;
        private ICommand deleteTripCommand;
        private ICommand refreshTripListCommand;
        private bool isRefreshing;

        #endregion

        #region Properties

        public DateTime CurrentDate
        {
            get => currentDate;
            set
            {
                if (DateTime.Equals(currentDate, value))
                    return;

                currentDate = value;
                OnPropertyChanged();
            }
        }

        public TimeSpan CurrentTime
        {
            get => currentTime;
            set
            {
                if (TimeSpan.Equals(currentTime, value))
                    return;

                currentTime = value;
                OnPropertyChanged();
            }
        }

        public ITripSyncService TripService
        {
            get => tripService;
            set
            {
                if (Equals(tripService, value))
                    return;

                tripService = value;
                OnPropertyChanged();
            }
        }

        public TripModel SelectedTrip
        {
            get => selectedTrip;
            set
            {
                if (Equals(selectedTrip, value))
                    return;

                selectedTrip = value;
                OnPropertyChanged();
            }
        }

        public ICommand SelectTripCommand
        {
            get => selectTripCommand;
            set
            {
                if (Equals(selectTripCommand, value))
                    return;

                selectTripCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand DeleteTripCommand
        {
            get => deleteTripCommand;
            set
            {
                if (Equals(deleteTripCommand, value))
                    return;

                deleteTripCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand RefreshTripListCommand
        {
            get => refreshTripListCommand;
            set
            {
                if (Equals(refreshTripListCommand, value))
                    return;

                refreshTripListCommand = value;
                OnPropertyChanged();
            }
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                if (isRefreshing == value)
                    return;

                isRefreshing = value;
                // SyncMessage is computed on each read, so raising it here makes bindings re-read
                // the text whenever a refresh starts or ends.
                OnPropertyChanged(nameof(SyncMessage));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The resource text followed by today's date in the culture's short date form.
        /// </summary>
        public string SyncMessage => string.Format("{0} {1:d}", Resource.SyncStatus_LastCompleted, DateTime.Now.Date.ToLocalTime());

        #endregion

        #region Constructors

        public MyTripsViewModel(
            IBrandingService brandingService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IRestClientService restClientService,
            IDialogService dialogService,
            IStatisticsService statisticsService,
            ITripSyncService tripSyncService)
            : base(brandingService, navigationService, settingsService, restClientService, dialogService, statisticsService)
        {
            TripService = tripSyncService;
            TabName = "MyTripsTab";

            // The parameter is expected to be a TripModel. The service's selected trip becomes the
            // future trip with the same Id, or null when FutureTrips is null or holds no match,
            // and navigation happens either way.
            SelectTripCommand = new Command(param =>
            {
                // Taps during a refresh are ignored without navigating.
                if (IsRefreshing)
                    return;

                // The work is queued on the UI thread, so the command returns before the selection
                // and navigation take place.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    TripService.SelectedUserTrip = TripService?.FutureTrips?.Where(x => x.Id == (param as TripModel)?.Id)?.FirstOrDefault();
                    await Navigation.NavigateAsync(typeof(NeoWebViewModel), args: new NeoWebViewModelArg(true, NeoWebType.MyTrips));
                });
            });

            // The view model listens to its own notifications. Because the CurrentDate and
            // CurrentTime setters skip equal values, assigning the same date again triggers no
            // refilter.
            PropertyChanged += (s, e) =>
            {
                if(!IsDemoMode)
                    return;

                switch (e.PropertyName)
                {
                    case nameof(CurrentDate):
                    case nameof(CurrentTime):
                        TripService.FilterTrips(CurrentDate, CurrentTime);
                        break;
                }
            };

            RefreshTripListCommand = new Command(async () =>
            {
                // Created before the try so the finally block can read its status and message,
                // whichever path ends the command.
                var gartedorResultModel = new GARTEDORRequestResultModel();

                try
                {
                    // Set before the AppSyncing check, so even the early return toggles
                    // IsRefreshing on and off, and SyncMessage is re-announced both times.
                    IsRefreshing = true;

                    // The finally block still runs on this return, so the banner decision then
                    // rests on the status the new result model starts with.
                    if (Settings.AppSyncing)
                        return;

                    gartedorResultModel.RequestStatus = await TripService.RefreshData();

                    // Example: a NoConnection status yields the connection-retry text with the
                    // Info toast type; any status other than Ok or NoConnection falls to the
                    // generic server error.
                    switch (gartedorResultModel.RequestStatus)
                    {
                        case GARTEDORRestStatus.Ok:
                            gartedorResultModel.Message = $"{Resource.MyTripsView_Sync_SuccessMessage} {DateTime.Now}";
                            gartedorResultModel.ResultType = ToastTypes.Success;
                            break;

                        case GARTEDORRestStatus.NoConnection:
                            gartedorResultModel.Message = Resource.MessageBox_NeedInternet_Connection_Retry_Message;
                            gartedorResultModel.ResultType = ToastTypes.Info;
                            break;

                        default:
                            gartedorResultModel.Message = Resource.MessageBox_Generic_Server_Error_Message;
                            gartedorResultModel.ResultType = ToastTypes.Error;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from RefreshData is logged and turned into the generic error
                    // message. RequestStatus keeps the value it had, and that value decides below
                    // whether the banner appears.
                    App.LogNativeError(@"MyTripsViewModel.RefreshTripListCommand", ex);
                    gartedorResultModel.Message = Resource.MessageBox_Generic_Server_Error_Message;
                    gartedorResultModel.ResultType = ToastTypes.Error;
                }
                finally
                {
                    // Cleared in finally so a failed or early-ended refresh does not leave
                    // selection blocked.
                    IsRefreshing = false;

                    // Only non-Ok outcomes produce a banner, shown for one second on the UI thread
                    // with the chosen toast type.
                    if (gartedorResultModel.RequestStatus != GARTEDORRestStatus.Ok)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await GARTEDOR.Mobile.Dialogs.Extensions.ShowBannerToast(gartedorResultModel.Message, TimeSpan.FromSeconds(1), gartedorResultModel.ResultType);
                        });
                    }
                }

            }, canExecute: () => !IsRefreshing);
        }

        #endregion

        #region Overrided Methods

        /// <summary>
        /// Returns true without invoking the callback, whatever the current state.
        /// </summary>
        public override bool OnBackButtonPressed(Action callback)
        {
            return true;
        }

        #endregion
    }
}
