using Android.App;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;

namespace GARTEDOR.Mobile.Services
{
    /// <summary>
    /// Posts notifications on one default-importance channel that is registered once per process.
    /// </summary>
    public class NotificationPusher
    {
        // Unique ID for notifications.
        private static int notificationId;

        // This service's app context.
        private readonly Android.Content.Context context;

        // only execute notification channel once (it can throw if executed twice)
        private static bool channelCreated;

        // Notification channel ID only for devices using OREO or higher.
        private readonly string channelId = "FirebaseNotificationChannelID";
        private readonly string channelName = "FCM Notifications";

        // Notification channel description only for devices using OREO or higher.
        private readonly string channelDescription = "Description";

        /// <summary>
        /// Creates a notification use case interactor.
        /// </summary>
        /// <param name="context">The context in which to send notifications.</param>
        public NotificationPusher(Android.Content.Context context)
        {
            this.context = context;
            // The flag is static, so every instance after the first skips channel registration.
            if (!channelCreated)
            {
                // Only create notification channels for devices using OREO or higher.
                if ((int)Build.VERSION.SdkInt < 26)
                {
                    // Returns before setting the flag, so on older devices this check repeats for
                    // each new instance.
                    return;
                }

                // Create a new notification channel having set its unique ID, display name, and descrip.
                var channel = new NotificationChannel(this.channelId, this.channelName, NotificationImportance.Default)
                {
                    Description = this.channelDescription,
                };

                // Resgister the notification channel with the notifications system.
                var notificationManager = (NotificationManager)this.context.GetSystemService(Android.Content.Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);

                // Set only after creation succeeded, so a throw above leaves registration to the
                // next instance.
                channelCreated = true;
            }
        }

        /// <summary>
        /// Sends a notification.
        /// </summary>
        public void PushNotification(string title, string body, bool useCustomNotification = false)
        {
            // Instantiate the builder and set notification elements.
            var notification = BuildStandardNotification(title, body);

            // Have the notification manager send the notification.
            NotificationManagerCompat.From(this.context).Notify(notificationId++, notification);
        }

        private Notification BuildStandardNotification(string title, string body)
        {
            // On devices below API 26 the channel ID is ignored.
            var builder = new NotificationCompat.Builder(context, channelId)
                .SetSmallIcon(Resource.Drawable.ic_splash_launcher)
                .SetContentTitle(title)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(body))
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetContentIntent(BuildIntent(title, body));

            return builder.Build();
        }

        private PendingIntent BuildIntent(string title, string body)
        {
            var notificationIntent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            notificationIntent.AddFlags(Android.Content.ActivityFlags.ClearTop); // do not allow user to open multiple instance of app
            // Tapping the notification relaunches the app with title and body as extras under
            // these keys.
            notificationIntent.PutExtra("title", title);
            notificationIntent.PutExtra("body", body);

            // Immutable is required for PendingIntents on Android 12 and later. OneShot lets this
            // one fire once. The notification's id as request code keeps each notification's
            // extras its own.
            return PendingIntent.GetActivity(this.context, notificationId, notificationIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
        }
    }
}
