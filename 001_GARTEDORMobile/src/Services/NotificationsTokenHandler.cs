/*
 * Gets a fresh push-notification token from the Firebase service and uploads it to the server
 * together with the previously stored token. The new token is saved only when the upload succeeds,
 * so after a failure the old value stays stored.
 */
using Autofac;
using GARTEDOR.Mobile.Models;
using System;
using System.Threading.Tasks;

namespace GARTEDOR.Mobile.Services
{
    public class NotificationsTokenHandler : INotificationsTokenHandler
    {
        readonly ISettingsService settings;
        readonly IRestClientService clientService;
        readonly IFirebaseService firebaseService;

        /// <summary>
        /// Dependencies come from App.Container, so the container must be built before this
        /// constructor runs.
        /// </summary>
        public NotificationsTokenHandler()
        {
            clientService = App.Container.Resolve<IRestClientService>();
            settings = App.Container.Resolve<ISettingsService>();
            firebaseService = App.Container.Resolve<IFirebaseService>();
        }

        public async Task HandleNotificationToken()
        {
            var token = await firebaseService.ResetToken();
            // A null or empty token skips the upload and leaves settings unchanged.
            if (!string.IsNullOrEmpty(token))
            {
                var oldToken = settings.FirebaseToken;
                // ExpirationDate is null when UserSettings is null, because the null-conditional
                // chain short-circuits before ToString.
                var notificationToken = new NotificationToken { Value = token, ExpirationDate = settings.UserSettings?.AuthenticationFactorExpirationDate.ToString("yyyy/MM/dd") };
                var model = new NotificationTokenModel(oldToken, notificationToken);
                if (await clientService.UploadToken(model)) settings.FirebaseToken = token;
            }
        }
    }
}
