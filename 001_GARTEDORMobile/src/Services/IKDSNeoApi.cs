/*
 * Refit client for initialization, UI customization, counters, home settings and hidden
 * notifications; the interface attribute adds only the origin header, so calls other than
 * InitializeCSRF declare no Cache-Control header of their own.
 */
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;
using Refit;
using System.Net.Http;

namespace GARTEDOR.Mobile.Services
{
    [Headers("GARTEDOR-Origin: mobile")]
    public interface IKDSNeoApi : IKDSApi
    {
        /// <summary>
        /// Repeats the origin header and adds no-cache, and unlike every other call in this
        /// interface it declares no X-Request-Verification-Token header.
        /// </summary>
        [Headers("GARTEDOR-Origin: mobile", "Cache-Control: no-cache")]
        [Get("/Initialize/InitializationInfo")]
        Task<InitializationInfoModel> InitializeCSRF();

        [Headers("X-Request-Verification-Token: ")]
        [Get("/Users/{userId}/UICustomizationSettings")]
        Task<UICustomizationSettingsModel> GetUICustomizationSettings(string userId);

        /// <summary>
        /// Uses the same counters endpoint as GetExpenseCounts but with only supervision=true; the
        /// body comes back as a string, the form ISupervisorSyncService.UpdateCounters takes.
        /// </summary>
        [Headers("X-Request-Verification-Token: ")]
        [Get("/Users/{userId}/counters?supervision=true&trips=false&arrangedTrips=false&offline=false&arrangedOffline=false&expense=false&userProfile=false&expenseDrafts=false")]
        Task<string> GetSupervisorCounts(string userId);

        [Headers("X-Request-Verification-Token: ")]
        [Get("/Users/{userId}/counters?supervision=false&trips=false&arrangedTrips=false&offline=false&arrangedOffline=false&expense=true&userProfile=false&expenseDrafts=true")]
        Task<string> GetExpenseCounts(string userId);

        [Headers("X-Request-Verification-Token: ")]
        [Get("/Users/{userId}/homeSettings")]
        Task<string> GetHomeSettings(string userId);

        [Headers("X-Request-Verification-Token: ")]
        [Post("/hiddenNotifications")]
        Task<HttpResponseMessage> HideNotification([Body] HiddenNotifications ids);
    }
}
