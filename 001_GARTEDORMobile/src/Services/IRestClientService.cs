/*
 * REST client contract extending INotifyPropertyChanged; most calls come in pairs, one of them
 * with a CancellationToken, and wrap results in RestResponseModel, except Ping, UploadToken,
 * CheckPlannedMaintenanceAsync and HideScheduledMaintenancePopup, which return a bare bool. No
 * method takes a userId, although several Refit routes contain {userId}.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using GARTEDOR.Mobile.Core;
using Refit;
using System.Threading;
using GARTEDOR.Mobile.Models;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using GARTEDOR.Mobile.Models.Requests;

namespace GARTEDOR.Mobile.Services
{
    public interface IRestClientService : INotifyPropertyChanged
    {
        /// <summary>
        /// Settable, so the active RestClientServiceTypes value can be switched at run time.
        /// </summary>
        RestClientServiceTypes CurrentClientServiceType { get; set; }

        /// <summary>
        /// IsConnected and IsTokenInvalid are read-only, while IsAuthenticating can also be set
        /// from outside.
        /// </summary>
        bool IsConnected { get; }
        bool IsTokenInvalid { get; }
        bool IsAuthenticating { get; set; }
        void Start();
        Task<bool> Ping();
        Task<bool> Ping(CancellationToken cancellationToken);
        Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel);
        Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel, CancellationToken cancellationToken);
        /// <summary>
        /// Returns RestResponseModel&lt;bool&gt;, while the Refit SignIn call returns a
        /// UserSettingsModel.
        /// </summary>
        Task<RestResponseModel<bool>> Authenticate();
        Task<RestResponseModel<bool>> Authenticate(CancellationToken cancellationToken);
        Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings();
        Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings(CancellationToken cancellationToken);
        Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices);
        Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices, CancellationToken cancellationToken);
        Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice);
        Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice, CancellationToken cancellationToken);
        Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric);
        Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric, CancellationToken cancellationToken);
        Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric);
        Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric, CancellationToken cancellationToken);
        /// <summary>
        /// DownloadFile, GetTrips, UploadToken and the two maintenance calls have no
        /// CancellationToken overload.
        /// </summary>
        Task<RestResponseModel<byte[]>> DownloadFile(Uri fileUri);
        /// <summary>
        /// Typed as SupervisorCountsModel, while the Refit GetSupervisorCounts call yields a raw
        /// string.
        /// </summary>
        Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts();
        Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts(CancellationToken cancellationToken);
        Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts();
        Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts(CancellationToken cancellationToken);
        /// <summary>
        /// Takes a single TripRequest, whereas the Refit GetTrips call needs a userId, two dates
        /// and two status strings.
        /// </summary>
        Task<RestResponseModel<List<TripModel>>> GetTrips(TripRequest tripRequest);
        /// <summary>
        /// The result is typed object, so callers must cast it to reach any specific members.
        /// </summary>
        Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest);
        Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest, CancellationToken cancellationToken);
        Task<bool> UploadToken(NotificationTokenModel notificationTokenModel);
        Task<bool> CheckPlannedMaintenanceAsync();
        /// <summary>
        /// Takes a BackOfficeNotification, while the Refit HideNotification call posts a
        /// HiddenNotifications body.
        /// </summary>
        Task<bool> HideScheduledMaintenancePopup(BackOfficeNotification backOfficeNotification);
        void ResetService();
    }
}
