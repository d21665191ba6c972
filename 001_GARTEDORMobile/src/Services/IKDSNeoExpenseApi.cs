/*
 * Refit client for calendar slices, error and statistic metrics and user settings, sent with
 * origin mobile/expense and no-cache; every call except GetCalendarSliceChecksums declares the
 * X-Request-Verification-Token header.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;
using Refit;
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Services
{
    [Headers("GARTEDOR-Origin: mobile/expense", "Cache-Control: no-cache")]
    public interface IKDSNeoExpenseApi : IKDSApi
    {
        /// <summary>
        /// Returns slices in a dictionary keyed by string, whereas IRestClientService exposes this
        /// call as an IList of CalendarSliceModel.
        /// </summary>
        [Get("/Users/{userId}/Calendar/Slices/?keys={slices}")]
        Task<Dictionary<string, CalendarSliceModel>> GetCalendarSliceChecksums(string userId, string slices);

        [Headers("X-Request-Verification-Token: ")]
        [Put("/Users/{userId}/Calendar/Slices/{sliceKey}")]
        Task<CalendarSliceModel> SendCalendarSlice(string userId, string sliceKey, [Body] CalendarSliceModel slice);

        [Headers("X-Request-Verification-Token: ")]
        [Post("/log/errors")]
        Task<HttpResponseMessage> SendErrorMetric([Body] ErrorMetricModel errorMetric);

        /// <summary>
        /// SendErrorMetric hands back the raw response, but this call deserializes the body as a
        /// bool.
        /// </summary>
        [Headers("X-Request-Verification-Token: ")]
        [Post("/logger/metrics")]
        Task<bool> SendStatisticMetric([Body] StatisticMetricModel statisticMetric);

        [Headers("X-Request-Verification-Token: ")]
        [Get("/Users/{userId}/Settings")]
        Task<string> GetUserSettings(string userId);
    }
}
