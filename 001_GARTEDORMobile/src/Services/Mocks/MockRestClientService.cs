/*
 * Implements IRestClientService with a constructor that does nothing and with every property and
 * method throwing NotImplementedException. The Task-returning methods are not async, so the
 * exception is raised at the call itself rather than stored in a returned Task. Code that awaits
 * the call inside try/catch still catches it. Code that keeps the Task to await later fails on the
 * call line instead.
 */
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Requests;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services.Mocks
{
    public class MockRestClientService : IRestClientService
    {
        public MockRestClientService()
        {
        }

        /// <summary>
        /// No code in this class raises this event, so attached handlers are never called.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both accessors throw, so reading or assigning the client type fails.
        /// </summary>
        public RestClientServiceTypes CurrentClientServiceType { 
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public bool IsConnected { 
            get => throw new NotImplementedException(); }

        /// <summary>
        /// Throws on every read; there is no stored value behind it.
        /// </summary>
        public bool IsTokenInvalid => throw new NotImplementedException();

        /// <summary>
        /// The setter throws too, so marking authentication as started or finished through this
        /// property fails.
        /// </summary>
        public bool IsAuthenticating { 
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public Task<RestResponseModel<bool>> Authenticate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The token is never read, so a cancelled token still produces NotImplementedException
        /// rather than a cancellation exception.
        /// </summary>
        public Task<RestResponseModel<bool>> Authenticate(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// fileUri is not checked, so a null Uri also yields NotImplementedException rather than
        /// ArgumentNullException.
        /// </summary>
        public Task<RestResponseModel<byte[]>> DownloadFile(Uri fileUri)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<IList<CalendarSliceModel>>> GetCalendarSliceChecksums(string slices, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts()
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<SupervisorCountsModel>> GetSupervisorCounts(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts()
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<ExpenseCountsModel>> GetExpenseCounts(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// tripRequest is never read, and no list, not even an empty one, is returned.
        /// </summary>
        public Task<RestResponseModel<List<TripModel>>> GetTrips(TripRequest tripRequest)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings()
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<UICustomizationSettingsModel>> GetUICustomizationSettings(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<object>> GetUserSettings(UserSettingsRequest userSettingsRequest, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns no bool at all, so a caller expecting false when there is no connection gets an
        /// exception instead.
        /// </summary>
        public Task<bool> Ping()
        {
            throw new NotImplementedException();
        }

        public Task<bool> Ping(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws straight to the caller, and no state is reset.
        /// </summary>
        public void ResetService()
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<bool>> SendCalendarSlice(CalendarSliceModel slice, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<bool>> SendErrorMetric(ErrorMetricModel errorMetric, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<bool>> SendStatisticMetric(StatisticMetricModel statisticMetric, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before doing anything, so nothing is started.
        /// </summary>
        public void Start()
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel)
        {
            throw new NotImplementedException();
        }

        public Task<RestResponseModel<TokenModel>> TokenAccessActivation(ActivationModel activationModel, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The file argument is never read and no upload is attempted.
        /// </summary>
        public Task<RestResponseModel<string>> UploadFile(NeoMediaFile fileContent)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Same as UploadFile: the document is ignored and the call throws.
        /// </summary>
        public Task<RestResponseModel<string>> UploadForOCR(NeoMediaFile document)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UploadToken(NotificationTokenModel notificationTokenModel)
        {
            throw new NotImplementedException();
        }

        public Task<bool> HideScheduledMaintenancePopup(BackOfficeNotification backOfficeNotification)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws synchronously despite the Async suffix, so the exception surfaces before any
        /// await.
        /// </summary>
        public Task<bool> CheckPlannedMaintenanceAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws immediately instead of blocking until authentication completes.
        /// </summary>
        public void WaitAuthentication()
        {
            throw new NotImplementedException();
        }
    }

}
