/*
 * Refit client that fetches trip overviews for a user and a date range under origin mobile/travel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;
using Refit;

namespace GARTEDOR.Mobile.Services
{
    [Headers("GARTEDOR-Origin: mobile/travel", "Cache-Control: no-cache")]
    public interface IKDSNeoTraveleApi : IKDSApi
    {
        /// <summary>
        /// statusesForTrip and statusesForSupervision are not in the route, so Refit appends them
        /// as query parameters, and UriFormat.Unescaped leaves the whole query string unescaped.
        /// </summary>
        [Headers("X-Request-Verification-Token: ")]
        [QueryUriFormat(UriFormat.Unescaped)]
        [Get("/Users/{userId}/TripOverviews?from={startDate}&to={endDate}")]
        Task<List<TripModel>> GetTrips(string userId, string startDate, string endDate, string statusesForTrip, string statusesForSupervision);
    }
}
