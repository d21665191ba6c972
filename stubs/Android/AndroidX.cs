// Stands in for AndroidX (AppCompat, Core notifications, Browser custom tabs) as the head calls it.
using Android.App;
using Android.Content;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.App
{
    public class NotificationManagerCompat
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(NotificationManager manager) { this.manager = manager; }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));

        public void Notify(int id, Notification notification) => manager.Notify(id, notification);

        public void CancelAll() => manager.CancelAll();
    }

    public static class NotificationCompat
    {
        public abstract class Style
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            string text;

            public BigTextStyle BigText(string cs)
            {
                text = cs;
                return this;
            }

            internal override void Apply(Notification notification) => notification.BigText = text;
        }

        public class Builder
        {
            readonly Notification notification = new Notification();
            Style style;

            // Below API 26 the channel is ignored.
            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                this.style = style;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// This stub returns the same Notification on every call, so later setters change
            /// notifications already built, whereas AndroidX builds a new one each time.
            /// </summary>
            public Notification Build()
            {
                style?.Apply(notification);
                return notification;
            }
        }
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsService
    {
        public const string ActionCustomTabsService = "android.support.customtabs.action.CustomTabsService";
    }

    // A browser tab opened over the app, styled by it; the device keeps what was opened (DeviceScreen.OpenedApps).
    public class CustomTabsIntent
    {
        CustomTabsIntent(Intent intent, int[] startAnimations)
        {
            Intent = intent;
            StartAnimations = startAnimations;
        }

        public Intent Intent { get; }
        // The enter and exit animations played as the tab opens.
        public int[] StartAnimations { get; }

        /// <summary>
        /// This stub only sets the data and starts the intent; the recorded start animations are
        /// never passed along, whereas AndroidX starts the activity with them.
        /// </summary>
        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.Data = url;
            context.StartActivity(Intent);
        }

        public class Builder
        {
            readonly Intent intent = new Intent(Intent.ActionView);
            int[] startAnimations;

            public Builder SetStartAnimations(Context context, int enterResId, int exitResId)
            {
                startAnimations = new[] { enterResId, exitResId };
                return this;
            }

            /// <summary>
            /// This stub stores the flag as the text "1" or "0", and SetUrlBarHidingEnabled stores
            /// "True" or "False", whereas AndroidX puts int and boolean extras.
            /// </summary>
            public Builder SetShowTitle(bool showTitle)
            {
                intent.PutExtra("android.support.customtabs.extra.TITLE_VISIBILITY", showTitle ? "1" : "0");
                return this;
            }

            public Builder SetUrlBarHidingEnabled(bool enabled)
            {
                intent.PutExtra("android.support.customtabs.extra.ENABLE_URLBAR_HIDING", enabled.ToString());
                return this;
            }

            public Builder SetToolbarColor(int color)
            {
                intent.PutExtra("android.support.customtabs.extra.TOOLBAR_COLOR", $"#{color:X8}");
                return this;
            }

            public CustomTabsIntent Build() => new CustomTabsIntent(intent, startAnimations);
        }
    }
}
