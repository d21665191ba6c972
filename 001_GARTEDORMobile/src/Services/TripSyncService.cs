/*
 * Keeps the signed-in user's trips in UserTrips and derives the upcoming and future lists from
 * them. The trips come from the server, or from the local DataRepo store when offline. Every
 * change notification from UserTrips reruns FilterTrips with the current time. This means
 * PersistData and LoadFromPersistence only change UserTrips, and the derived lists and flags
 * follow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using GARTEDOR.Mobile.Core;
using GARTEDOR.Mobile.Models;
using GARTEDOR.Mobile.Models.Requests;
using System.Collections.Specialized;

namespace GARTEDOR.Mobile.Services
{
    [Preserve(AllMembers = true)]
    public class TripSyncService : ITripSyncService, INotifyPropertyChanged
    {
        ISettingsService settings;
        IRestClientService client;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableRangeCollection<TripModel> UserTrips { get; set; } = new ObservableRangeCollection<TripModel>();
		public ObservableRangeCollection<TripModel> FutureTrips { get; set; } = new ObservableRangeCollection<TripModel>();
		public ObservableRangeCollection<TripModel> UpComingTrips { get; set; } = new ObservableRangeCollection<TripModel>();

        public TripModel SelectedUserTrip { get; set; }
        public bool HasTrips { get; set; }
        public bool HasUpComingTrips { get; set; }
        public bool IsUpdated { get; set; }

        public TripSyncService()
        {
            this.settings = App.Container.Resolve<ISettingsService>();
            this.client = App.Container.Resolve<IRestClientService>();

            // Runs for each notification UserTrips raises, so a load that clears and then adds
            // trips filters more than once.
            UserTrips.CollectionChanged += (sender, e) =>
            {
                var now = DateTime.Now;
                FilterTrips(now, new TimeSpan(now.Hour, now.Minute, now.Second));
            };
        }

		public void FilterTrips(DateTime currentDate, TimeSpan currentTime)
		{
			// The day comes from currentDate and the clock time from currentTime, to the second.
			DateTime dateInUse = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentTime.Hours, currentTime.Minutes, currentTime.Seconds);

			// Only trips whose Status string equals the name of the booked or serviced TripStatus
			// value are kept.
			var bookedOrInvoicedTrips = UserTrips.Where(x => x.Status == TripStatus.TRIP_GDS_BOOKED.ToString() || x.Status == TripStatus.TRIP_GDS_SERVICED.ToString());

			// A trip stays listed until a day past its end, so one that ended 20 hours ago shows
			// and one that ended 30 hours ago does not; trips starting a year or more from today
			// are excluded.
			var tripsToShow = bookedOrInvoicedTrips.Where(x => x.EndDate > dateInUse.AddDays(-1) && x.StartDate < DateTime.Today.AddYears(1)).OrderBy(x => x.StartDate).ToList();

            // The lists and flags are changed later on the main thread, so FilterTrips returns
            // before they are updated.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!tripsToShow.Any())
                {
                    UpComingTrips = new ObservableRangeCollection<TripModel>();
                    FutureTrips = new ObservableRangeCollection<TripModel>();
                }
				else
				{
					// UpComingTrips gets the three earliest-starting trips, and FutureTrips gets
					// all of them.
					UpComingTrips.ReplaceRange(tripsToShow.Take(3));
					FutureTrips.ReplaceRange(tripsToShow);
				}

				HasUpComingTrips = UpComingTrips.Any();
				HasTrips = FutureTrips.Any();
			});
		}

		void LoadFromPersistence()
        {
            // Loading and PersistData lock the same UserTrips instance, so their changes do not
            // interleave.
            lock (UserTrips)
            {
                UserTrips.Clear();
                UserTrips.AddRange(settings.DataRepo.MyTrips, NotifyCollectionChangedAction.Add);
            }
        }

        public void PersistData(List<TripModel> trips)
        {
            if (settings.User == null)
                return;

            lock (UserTrips)
            {
                // Stored trips are deleted before the emptiness check, so an empty list clears
                // both storage and UserTrips.
                this.settings.DataRepo.DeleteMyTrips();

                if (!trips.Any())
                {
                    UserTrips.Clear();
                    return;
                }

                IsUpdated = false;
                settings.DataRepo.InsertOrUpdateMyTrips(trips);
                UserTrips.ReplaceRange(trips);
                IsUpdated = true;
            }
        }

		public async Task<GARTEDORRestStatus> RefreshData()
		{
			return await TryPullRequest();
		}

		public async Task<GARTEDORRestStatus> TryPullRequest()
        {
            if (!client.IsConnected)
            {
                LoadFromPersistence();
                return GARTEDORRestStatus.NoConnection;
            }

            // Reads settings.User.Id, so a user must be signed in; a non-Ok status or null data
            // leaves stored and displayed trips unchanged.
            var response = await this.client.GetTrips(new TripRequest { UserId = settings.User.Id });
            if (response.Status == GARTEDORRestStatus.Ok && response.Data != null)
            {
                PersistData(response.Data);
            }

            return response.Status;
        }
    }
}
