/*
 * Calendar sync contract: status flags and a double Progress, CalendarSettingModel items in an
 * ObservableCollection that raises change events for bound views, async permission, Init and Sync
 * calls, and a synchronous Reset.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;

namespace GARTEDOR.Mobile.Services
{
    public interface ICalendarSyncService
    {
        bool IsInitialized { get; }

        bool IsSynchronizing { get; }

        Task<bool> HasCalendarPermission();

        Task<bool> RequestPermission();

        bool CanSynchronize { get; }

        double Progress { get; }

        ObservableCollection<CalendarSettingModel> Items { get; }

        Task Init();

        Task Sync();

        void Reset();
    }
}
