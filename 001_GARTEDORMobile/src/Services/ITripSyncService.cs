/*
 * Contract for a trip service: async RefreshData and TryPullRequest calls that return a
 * GARTEDORRestStatus, PersistData taking an optional trip list, observable collections of user,
 * future and upcoming trips with matching flags and a selected trip, and FilterTrips taking a date
 * and a time of day separately.
 */
using GARTEDOR.Mobile.Models;
using System;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public interface ITripSyncService
    {
        bool IsUpdated { get; set; }

        void PersistData(System.Collections.Generic.List<TripModel> trips = null);

        Task<Core.GARTEDORRestStatus> RefreshData();

        Task<Core.GARTEDORRestStatus> TryPullRequest();

        #region Accessors

        ObservableRangeCollection<TripModel> UserTrips { get; set; }

        ObservableRangeCollection<TripModel> FutureTrips { get; set; }

        ObservableRangeCollection<TripModel> UpComingTrips { get; set; }

        TripModel SelectedUserTrip { get; set; }

        bool HasTrips { get; set; }

        bool HasUpComingTrips { get; set; }

        #endregion Accessors

        void FilterTrips(DateTime currentDate, TimeSpan currentTime);
    }
}
