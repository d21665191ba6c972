/*
 * JSON body carrying a new notification token and the old token it replaces; null properties are
 * left out of the output.
 */
using Newtonsoft.Json;

namespace GARTEDOR.Mobile.Models
{
   public class NotificationTokenModel
    {
        [JsonProperty("notificationToken", NullValueHandling = NullValueHandling.Ignore)]
        public NotificationToken NotificationToken { get; set; }

        [JsonProperty("oldNotificationToken", NullValueHandling = NullValueHandling.Ignore)]
        public string OldNotificationToken { get; set; }

        public NotificationTokenModel(string oldToken, NotificationToken newNotificationToken)
        {
            OldNotificationToken = oldToken;
            NotificationToken = newNotificationToken;
        }

        /// <summary>
        /// Leaves NotificationToken null, so the serialized object holds only oldNotificationToken.
        /// </summary>
        public NotificationTokenModel(string oldToken)
        {
            OldNotificationToken = oldToken;
        }
    }

    public class NotificationToken
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Get-only and read from Xamarin.Essentials DeviceInfo.Platform on every access, so the
        /// value written during serialization is the current platform name.
        /// </summary>
        [JsonProperty("deviceType")]
        public string DeviceType { get => Xamarin.Essentials.DeviceInfo.Platform.ToString(); }

        [JsonProperty("expirationDate")]
        public string ExpirationDate { get; set; }
    }
}
