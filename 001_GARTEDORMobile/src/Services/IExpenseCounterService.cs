/*
 * Expense counters held in an ObservableRangeCollection, with refresh and OCR flags;
 * TryPullRequest yields a GARTEDORRestStatus, the same shape ISupervisorSyncService uses.
 */
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Core;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public interface IExpenseCounterService
    {
        bool IsUpdated { get; set; }
        bool IsRefreshingData { get; set; }
        bool IsOcrEnabled { get; set; }

        ObservableRangeCollection<ExpenseCounterItemModel> AvailableExpenseCounters { get; set; }
        Task<GARTEDORRestStatus> TryPullRequest();
    }
}
