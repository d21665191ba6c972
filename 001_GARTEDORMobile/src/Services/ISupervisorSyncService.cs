/*
 * Supervision sync state: pending items in an ObservableRangeCollection, remote trip and expense
 * report counts, a total given as both a number and a message, and LastSyncTime; TryPullRequest
 * yields a GARTEDORRestStatus.
 */
using System;
using GARTEDOR.Mobile.Models;
using Newtonsoft.Json;
using GARTEDOR.Mobile.Core;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public interface ISupervisorSyncService
    {
        bool IsUpdated { get; set; }
        bool IsRefreshingData { get; set; }

        DateTime LastSyncTime { get; set; }
        int RemoteTripsCount { get; }
        int RemoteExpenseReportsCount { get; }
        string TotalSupervisorCountMessage { get; }
        int TotalSupervisorCount { get; }

        /// <summary>
        /// Takes the counters as a string, the form that IKDSNeoApi.GetSupervisorCounts returns.
        /// </summary>
        void UpdateCounters(string supervisorCountsJson);

        ObservableRangeCollection<SupervisionPendingItemModel> AvailablePendingItems { get; set; }
        Task<GARTEDORRestStatus> TryPullRequest();
    }
}
