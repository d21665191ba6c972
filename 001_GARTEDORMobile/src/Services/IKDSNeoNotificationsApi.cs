/*
 * Refit client with one POST of a NotificationTokenModel to /notifications/mobile that declares
 * the verification-token header; it returns the raw HttpResponseMessage rather than a parsed body.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GARTEDOR.Mobile.Models;
using Refit;

namespace GARTEDOR.Mobile.Services
{
    [Headers("GARTEDOR-Origin: mobile", "Cache-Control: no-cache")]
    public interface IKDSNeoNotificationsApi: IKDSApi
    {
        [Headers("X-Request-Verification-Token: ")]
        [Post("/notifications/mobile")]
        Task<HttpResponseMessage> UploadNotificationToken([Body] NotificationTokenModel serializedToken);
    }
}
