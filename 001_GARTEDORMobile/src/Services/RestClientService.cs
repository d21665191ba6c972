/*
 * Acts as a single IRestClientService in front of a production back end and a demo back end, both
 * resolved from the app container, and forwards each call to the one that CurrentClientServiceType
 * selects. It keeps its own notifying copies of the selected back end's IsConnected and
 * IsAuthenticating. These copies are refreshed when the selected type changes and whenever the
 * selected back end raises PropertyChanged for either property. It also re-sends reset and
 * maintenance messages from either concrete back end under its own type, so subscribers only need
 * to know the facade.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Requests;
using Xamarin.Forms;

namespace GARTEDOR.Mobile.Services {
	[Xamarin.Forms.Internals.PreserveAttribute]
	public class RestClientService : IRestClientService, INotifyPropertyChanged {
		/// <summary>
		/// Both back ends stay alive and subscribed for the life of the facade; switching the type
		/// only changes which one calls are sent to.
		/// </summary>
		private IRestClientService restClientProdService;
		private IRestClientService restClientDemoService;

		public event PropertyChangedEventHandler PropertyChanged;

		private RestClientServiceTypes currentClientServiceType;
		public RestClientServiceTypes CurrentClientServiceType {
			get {
				return this.currentClientServiceType;
			}
			set {
				// Setting the same type again returns here, so no change events fire and the
				// cached state is not re-copied.
				if(this.currentClientServiceType == value) {
					return;
				}
				this.currentClientServiceType = value;
				// These notices are raised before the cached state is copied, so listeners that
				// re-read IsTokenInvalid get the new back end's value, because that property is
				// read live.
				RaisePropertyChanged(nameof(CurrentClientService));
				RaisePropertyChanged(nameof(IsTokenInvalid));
				RaisePropertyChanged(nameof(CurrentClientServiceType));
				// The facade's state follows the back end now in use.
				this.IsConnected = this.CurrentClientService.IsConnected;
				this.IsAuthenticating = this.CurrentClientService.IsAuthenticating;
			}
		}

		/// <summary>
		/// Any enum value other than Demo, including values not listed here, falls back to the
		/// production back end.
		/// </summary>
		private IRestClientService CurrentClientService {
			get {
				switch(this.CurrentClientServiceType) {
				case RestClientServiceTypes.Prod:
					return this.restClientProdService;
				case RestClientServiceTypes.Demo:
					return this.restClientDemoService;
				default:
					return this.restClientProdService;
				}
			}
		}

		/// <summary>
		/// This is a cached copy of the selected back end's flag. It is written only by the type
		/// setter, the relay in the constructor and the initial sync, and it raises PropertyChanged
		/// only when the value actually changes.
		/// </summary>
		private bool isConnected = false;
		public bool IsConnected {
			get {
				return this.isConnected;
			}
			set {
				if(this.isConnected == value) {
					return;
				}
				this.isConnected = value;
				RaisePropertyChanged(nameof(IsConnected));
			}
		}

		private bool isAuthenticating = false;
		public bool IsAuthenticating {
			get {
				return this.isAuthenticating;
			}
			set {
				if(this.isAuthenticating == value) {
					return;
				}
				this.isAuthenticating = value;
				RaisePropertyChanged(nameof(IsAuthenticating));
			}
		}

		/// <summary>
		/// This value is not cached. It is read live from the selected back end. Its only change
		/// notice comes from the type setter, because the relay forwards just IsConnected and
		/// IsAuthenticating.
		/// </summary>
		public bool IsTokenInvalid {
			get {
				return this.CurrentClientService.IsTokenInvalid;
			}
		}

		public RestClientService() {
			// App.Container must already be built when this runs, or Resolve has nothing to return
			// these services from.
			this.restClientProdService = App.Container.Resolve<IRestClientProdService>();
			this.restClientDemoService = App.Container.Resolve<IRestClientDemoService>();
			// Both fields are assigned before this, so the setter's reads of CurrentClientService
			// reach a real back end.
			this.CurrentClientServiceType = RestClientServiceTypes.Prod;

			// One handler is shared by both back ends. The sender check discards events from the
			// back end that is not selected, so the demo back end cannot overwrite production
			// state, and the reverse.
			PropertyChangedEventHandler relay = (sender, e) => {
				// Only the back end in use is relayed. The names must match the back end's
				// property names exactly; any other property change is ignored.
				if(sender != this.CurrentClientService) {
					return;
				}
				switch(e.PropertyName) {
				case "IsConnected":
					this.IsConnected = this.CurrentClientService.IsConnected;
					break;
				case "IsAuthenticating":
					this.IsAuthenticating = this.CurrentClientService.IsAuthenticating;
					break;
				}
			};
			((INotifyPropertyChanged)this.restClientProdService).PropertyChanged += relay;
			((INotifyPropertyChanged)this.restClientDemoService).PropertyChanged += relay;
			// Copies the state once more after subscribing. This keeps the facade in step even if
			// the setter above returned early because the type already held Prod.
			this.IsConnected = this.CurrentClientService.IsConnected;
			this.IsAuthenticating = this.CurrentClientService.IsAuthenticating;

			#region subscribes

			// Messages from both back ends are forwarded whether or not their sender is selected,
			// and they are re-sent with the facade as sender so subscribers keyed on
			// RestClientService receive them.
			MessagingCenter.Subscribe<RestClientProdService>(this, "MSG_APP_PERFORM_RESET", (arg) => {
				MessagingCenter.Send<RestClientService>(this, "MSG_APP_PERFORM_RESET");
			});
			MessagingCenter.Subscribe<RestClientDemoService>(this, "MSG_APP_PERFORM_RESET", (arg) => {
				MessagingCenter.Send<RestClientService>(this, "MSG_APP_PERFORM_RESET");
			});

			// The DateTime from the back end is passed on unchanged.
			MessagingCenter.Subscribe<RestClientProdService, DateTime>(this, "MSG_APP_MAINTENANCE", (sender, arg) => {
				MessagingCenter.Send<RestClientService, DateTime>(this, "MSG_APP_MAINTENANCE", arg);
			});
			MessagingCenter.Subscribe<RestClientDemoService, DateTime>(this, "MSG_APP_MAINTENANCE", (sender, arg) => {
				MessagingCenter.Send<RestClientService, DateTime>(this, "MSG_APP_MAINTENANCE", arg);
			});

			#endregion
		}

		/// <summary>
		/// Only the back end selected at the time of the call is started. Switching the type later
		/// does not start the other one.
		/// </summary>
		public void Start() {
			this.CurrentClientService.Start();
		}

		public async Task<bool> Ping() {
			return await this.CurrentClientService.Ping();
		}

		public async Task<bool> Ping(CancellationToken cancellationToken) {
			return await this.CurrentClientService.Ping(cancellationToken);
		}

        /// <summary>
        /// Each call below reads CurrentClientService at call time. A switch while an earlier call
        /// is awaiting does not redirect that call; only later calls go to the new back end.
        /// </summary>
        public async Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel) {
			return await this.CurrentClientService.TokenAccessActivation(activationModel);
		}

        public async Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel, CancellationToken cancellationToken) {
			return await this.CurrentClientService.TokenAccessActivation(activationModel, cancellationToken);
		}

		public async Task<RestResponseModel<bool>> Authenticate() {
			return await this.CurrentClientService.Authenticate();
		}

		public async Task<RestResponseModel<bool>> Authenticate(CancellationToken cancellationToken) {
			return await this.CurrentClientService.Authenticate(cancellationToken);
		}

		public async Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings() {
			return await this.CurrentClientService.GetUICustomizationSettings();
		}

		public async Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings(CancellationToken cancellationToken) {
			return await this.CurrentClientService.GetUICustomizationSettings(cancellationToken);
		}

		public async Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices) {
			return await this.CurrentClientService.GetCalendarSliceChecksums(slices);
		}

		public async Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices, CancellationToken cancellationToken) {
			return await this.CurrentClientService.GetCalendarSliceChecksums(slices, cancellationToken);
		}

		public async Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice) {
			return await this.CurrentClientService.SendCalendarSlice(slice);
		}

		public async Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice, CancellationToken cancellationToken) {
			return await this.CurrentClientService.SendCalendarSlice(slice, cancellationToken);
		}

		public async Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric) {
			return await this.CurrentClientService.SendErrorMetric(errorMetric);
		}

		public async Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric, CancellationToken cancellationToken) {
			return await this.CurrentClientService.SendErrorMetric(errorMetric, cancellationToken);
		}

		public async Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric) {
			return await this.CurrentClientService.SendStatisticMetric(statisticMetric);
		}

		public async Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric, CancellationToken cancellationToken) {
			return await this.CurrentClientService.SendStatisticMetric(statisticMetric, cancellationToken);
		}

		/// <summary>
		/// DownloadFile, GetTrips and UploadToken have no cancellation overload here, so they
		/// cannot be cancelled through the facade.
		/// </summary>
		public async Task<RestResponseModel<byte[]>> DownloadFile(Uri fileUri) {
			return await this.CurrentClientService.DownloadFile(fileUri);
		}

        public async Task<RestResponseModel<List<TripModel>>> GetTrips(TripRequest tripRequest) {
            return await this.CurrentClientService.GetTrips(tripRequest);
        }

        public async Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest) {
            return await this.CurrentClientService.GetUserSettings(userSettingsRequest);
        }

        public async Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest, CancellationToken cancellationToken) {
            return await this.CurrentClientService.GetUserSettings(userSettingsRequest, cancellationToken);
        }

		/// <summary>
		/// This overload calls the back end's token overload with CancellationToken.None rather
		/// than its parameterless form, so both facade overloads reach the same back-end method.
		/// </summary>
		public async Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts() {
			return await this.CurrentClientService.GetSupervisorCounts(CancellationToken.None);
		}

		public async Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts(CancellationToken cancellationToken) {
			return await this.CurrentClientService.GetSupervisorCounts(cancellationToken);
		}

		public async Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts() {
            return await this.CurrentClientService.GetExpenseCounts(CancellationToken.None);
        }

		public async Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts(CancellationToken cancellationToken) {
			return await this.CurrentClientService.GetExpenseCounts(cancellationToken);
		}

		public async Task<bool> UploadToken(NotificationTokenModel notificationTokenModel) {
            return await this.CurrentClientService.UploadToken(notificationTokenModel);
        }

		public async Task<bool> HideScheduledMaintenancePopup(BackOfficeNotification backOfficeNotification) {
			return await this.CurrentClientService.HideScheduledMaintenancePopup(backOfficeNotification);
		}

		public async Task<bool> CheckPlannedMaintenanceAsync() {
			return await this.CurrentClientService.CheckPlannedMaintenanceAsync();
		}

		/// <summary>
		/// Only the selected back end is reset. The other keeps its state until it is selected and
		/// reset.
		/// </summary>
		public void ResetService() {
			this.CurrentClientService.ResetService();
		}

		/// <summary>
		/// Removes the four MessagingCenter subscriptions the constructor registered for this
		/// instance. It runs only when the garbage collector finalizes the object.
		/// </summary>
		~RestClientService() {
			MessagingCenter.Unsubscribe<RestClientProdService>(this, "MSG_APP_PERFORM_RESET");
			MessagingCenter.Unsubscribe<RestClientProdService, DateTime>(this, "MSG_APP_MAINTENANCE");

			MessagingCenter.Unsubscribe<RestClientDemoService>(this, "MSG_APP_PERFORM_RESET");
			MessagingCenter.Unsubscribe<RestClientDemoService, DateTime>(this, "MSG_APP_MAINTENANCE");
		}

		/// <summary>
		/// The null-conditional call means raising a change with no subscribers does nothing.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName) {
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

    }
}
