/*
 * Tracks how many trips and expense reports await the user's approval. The counts come either from
 * the REST client or from a JSON payload. Both paths store the two counts and call
 * SetupPendingItemsVisualCount, which copies them into the pending-item list and rebuilds the
 * visible collection and total message. IsRefreshingData keeps TryPullRequest from running two
 * pulls at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Xamarin.Forms.Internals;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Services
{
	[Preserve(AllMembers = true)]
    public class SupervisorSyncService : ISupervisorSyncService, INotifyPropertyChanged
    {
        /// <summary>
        /// Both dependencies are resolved from the application's Autofac container in the
        /// constructor, so the container must be built before this service is created.
        /// </summary>
        private IRestClientService client;
        private ISettingsService settings;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsRefreshingData { get; set; }
        public DateTime LastSyncTime { get; set; }

        /// <summary>
        /// Holds exactly one trip entry and one expense-report entry, created in the constructor;
        /// later updates change their Count in place instead of replacing the entries.
        /// </summary>
        private List<SupervisionPendingItemModel> PendingItems { get; set; }
        public ObservableRangeCollection<SupervisionPendingItemModel> AvailablePendingItems { get; set; }
        public bool HasPendingItems { get; set; }

        public int RemoteTripsCount { get; set; }
        public int RemoteExpenseReportsCount { get; set; }
        public string TotalSupervisorCountMessage { get; set; }
        public int TotalSupervisorCount { get; set; }
        public bool IsUpdated { get; set; }

        public SupervisorSyncService()
        {
            this.client = App.Container.Resolve<IRestClientService>();
            this.settings = App.Container.Resolve<ISettingsService>();

            this.IsRefreshingData = false;
            SetupPendingItems();
        }

        void SetupPendingItems()
        {
            // At construction both remote counts are still zero, so these entries start at 0 until
            // a pull or UpdateCounters sets them.
            this.PendingItems = new List<SupervisionPendingItemModel>
            {
                new SupervisionPendingItemModel
                {
                    Type = SupervisionType.Trip,
                    Count = RemoteTripsCount
                },
                new SupervisionPendingItemModel
                {
                    Type = SupervisionType.ExpenseReport,
                    Count = RemoteExpenseReportsCount
                }
            };
        }

        public async Task<GARTEDORRestStatus> TryPullRequest()
        {
            // Returns Error without calling the server when a pull is already running, no user is
            // signed in, or the user's settings have no supervision.
            if (IsRefreshingData || this.settings.User == null || !this.settings.UserSettings.HasSupervision)
                return GARTEDORRestStatus.Error;

            if(!this.client.IsConnected)
                return GARTEDORRestStatus.NoConnection;

            bool errorOccured = false;
            try
            {
                IsUpdated = false;
                IsRefreshingData = true;

                GARTEDORRestStatus result = await this.GetSupervisorUICounts();
                // A non-Ok status is raised as an exception so it is logged and mapped to Error
                // like any other failure; LastSyncTime is stamped only after a successful pull.
                if (result != GARTEDORRestStatus.Ok)
                    throw new Exception(result.ToString());

                LastSyncTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                App.LogNativeError("SupervisorSyncService.TryPullRequest", ex);
                errorOccured = true;
            }
            finally
            {
                // Runs whether the pull succeeded or failed, so IsRefreshingData is always cleared
                // and later pulls are not blocked.
                IsUpdated = true;
                IsRefreshingData = false;
            }

            return errorOccured ? GARTEDORRestStatus.Error : GARTEDORRestStatus.Ok;
        }

        async Task<GARTEDORRestStatus> GetSupervisorUICounts()
        {
            RestResponseModel<SupervisorCountsModel> response = await this.client.GetSupervisorCounts();
            // On a non-Ok status the previous counts and collections stay as they were, and the
            // status is returned unchanged.
            if(response.Status == GARTEDORRestStatus.Ok)
            {
                RemoteTripsCount = response.Data.SupervisionTrips;
                RemoteExpenseReportsCount = response.Data.SupervisionExpenseReports;
                SetupPendingItemsVisualCount();
            }

            return response.Status;
        }

        void SetupPendingItemsVisualCount()
        {
            this.PendingItems.FirstOrDefault(item => item.Type == SupervisionType.Trip).Count = this.RemoteTripsCount;
            this.PendingItems.FirstOrDefault(item => item.Type == SupervisionType.ExpenseReport).Count = this.RemoteExpenseReportsCount;

            // A new collection is assigned each time, holding only entries whose IsAvailable is
            // true.
            this.AvailablePendingItems = new ObservableRangeCollection<SupervisionPendingItemModel>(this.PendingItems.Where(item => item.IsAvailable));
            this.HasPendingItems = this.AvailablePendingItems.Any();

            // When nothing is available, the total and its message keep their previous values.
            if (!this.HasPendingItems) return;

            this.TotalSupervisorCount = this.RemoteTripsCount + this.RemoteExpenseReportsCount;
            // Totals of 100 or more show as "99+": 60 trips plus 45 reports gives 105 and shows
            // "99+", while 30 plus 20 shows 50.
            this.TotalSupervisorCountMessage = string.Format(Resources.Resource.Approval_Total_Counter_Desc,
                this.TotalSupervisorCount < 100 ? (object)this.TotalSupervisorCount : "99+");
        }

		public void UpdateCounters(string supervisorCountsJson)
		{
			try
			{
                // A JSON null payload leaves the counters untouched; malformed JSON throws, and
                // the error is logged below without reaching the caller.
                var model = JsonConvert.DeserializeObject<SupervisorCountsModel>(supervisorCountsJson);
                if (model == null)
                    return;

                RemoteTripsCount = model.SupervisionTrips;
                RemoteExpenseReportsCount = model.SupervisionExpenseReports;
                SetupPendingItemsVisualCount();
            }
			catch (Exception ex)
			{
                App.LogNativeError("SupervisorSyncService.UpdateCounters", ex);
                App.Logger.Debug("SupervisorSyncService.UpdateCounters", ex.Message);
            }
        }
    }
}
